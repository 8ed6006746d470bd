using UnityEngine;

using Firebase.Analytics;

public class DeviceManager : MonoBehaviour {
	/// <summary>
	/// Start always resets this to false, so it stays false on every device.
	/// </summary>
	public static bool deviceIsIphoneX;

	// Use this for initialization
	void Start () {
		deviceIsIphoneX = false;
	}
}
