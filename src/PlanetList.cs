/*
 * One swiper entry of the planet panel: it shows a planet sprite and a boss sprite, and toggles a
 * lock overlay whose state IsLocked reports.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlanetList : AlsaVo.SwiperList
{
    [SerializeField] Image planetImg;
    [SerializeField] Image bossImg;
    [SerializeField] GameObject lockObj;
    public void SetLock(bool IsLocked)
    {
        lockObj.SetActive(IsLocked);
    }

    public void SetPlanetSprite(Sprite planetSprite)
    {
        planetImg.sprite = planetSprite;
    }
    public void SetBossSprite(Sprite bossSprite)
    {
        bossImg.sprite = bossSprite;
    }

    /// <summary>
    /// Reads activeInHierarchy, so this is also false while the entry or one of its parents is
    /// inactive.
    /// </summary>
    public bool IsLocked
    {
        get { return lockObj.activeInHierarchy; }
    }
}
