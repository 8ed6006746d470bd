using UnityEngine;
using AlsaVo;

public class DeviceCheckForImage : MonoBehaviour
{

    [SerializeField] private Sprite IosSprite = null;
    [SerializeField] private Sprite AosSprite = null;
    // Start is called before the first frame update
    void Start()
    {
        // Always uses the Android sprite; IosSprite is never read.
        GetComponent<UnityEngine.UI.Image>().sprite = AosSprite;
    }
}
