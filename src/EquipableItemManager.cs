/*
 * Singleton that fills the pool manager's equipable item with weapon data and returns it. At game
 * start, game end and forced end it posts EventPushBullet with itself as the poster.
 */
using UnityEngine;

public class EquipableItemManager : MonoBehaviour
{
    private static EquipableItemManager instance;
    public static EquipableItemManager Instance
    {
        get { return instance; }
    }

    void Awake()
    {
        // A second instance destroys its whole GameObject at once and returns before it can
        // replace the singleton.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    public EquipableItem GetEquipableItem(DataWeaponItem data)
    {
        // Returns whatever the pool manager's equipableItem member gives, after SetItemData has
        // loaded the data into it.
        EquipableItem item = NewObjectPoolManager.Instance.equipableItem;
        item.SetItemData(data);

        return item;
    }
    private void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));

        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));
    }

    private void EventListen()
    {
        EventManager.Instance.EventPost(ConstValue.EventPushBullet, this);
    }
}
