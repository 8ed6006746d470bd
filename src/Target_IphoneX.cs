/*
 * On start, shifts this UI element's anchored position by movePosV when
 * DeviceManager.deviceIsIphoneX is true.
 */
using UnityEngine;

public class Target_IphoneX : MonoBehaviour {
    private void Start()
    {
        if (DeviceManager.deviceIsIphoneX)
        {
            GetComponent<RectTransform>().anchoredPosition += movePosV;
        }
    }

    public Vector2 movePosV=new Vector2();
}
