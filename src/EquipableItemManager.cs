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
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        instance = this;
    }

    public EquipableItem GetEquipableItem(DataWeaponItem data)
    {
        EquipableItem item = NewObjectPoolManager.Instance.equipableItem;
        item.SetItemData(data);

        return item;
    }
    private void Start()
    {
        EventManager.Instance.AddListener(1, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));

        EventManager.Instance.AddListener(2, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));

        EventManager.Instance.AddListener(3, new EventData(this.gameObject, (Component poster) =>
        {
            EventListen();
        }));
    }

    private void EventListen()
    {
        EventManager.Instance.EventPost(16, this);
    }
}
