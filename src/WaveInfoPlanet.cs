/*
 * Sets the Text on this GameObject to the entry of names at the swiper's current index, in Awake
 * and on each index change; names must cover every index the swiper can reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaveInfoPlanet : MonoBehaviour
{
    [SerializeField]Text textTitle;
    public string[] names = new string[] { "5/20", "LOCKED", "LOCKED" ,"LOCKED" ,"LOCKED" };
    public AlsaVo.SwiperWrapper swiperWrapper;

    private void Awake()
    {
        // Replaces any serialized textTitle with the Text found on this GameObject.
        textTitle = GetComponent<Text>();
        swiperWrapper.OnChangeIndex += OnChanged;
        OnChanged();
    }

    void OnDestroy()
    {
        swiperWrapper.OnChangeIndex -= OnChanged;
    }
    private void OnChanged()
    {
        textTitle.text = names[swiperWrapper.CurrentIndex];
    }
}
