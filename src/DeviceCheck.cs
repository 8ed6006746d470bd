using UnityEngine;

public class DeviceCheck : MonoBehaviour
{
    public bool onlyAOS;
    public bool onlyIOS;
    // Start is called before the first frame update
    public void Start()
    {
        // Stays visible only when marked Android-only and not iOS-only, whatever device is
        // running.
        gameObject.SetActive(onlyAOS && !onlyIOS);
    }
}
