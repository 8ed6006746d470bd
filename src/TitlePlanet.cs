/*
 * Shows the entry of names for the swiper's current index in the Text on this GameObject, updating
 * on each index change; names needs an entry for every index the swiper can reach.
 */
using UnityEngine;
using UnityEngine.UI;

public class TitlePlanet : MonoBehaviour
{
    Text textTitle;
    public string[] names = new string[] { "Desert", "Earth", "Firo" };
    public AlsaVo.SwiperWrapper swiperWrapper;

	private void Awake()
	{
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
