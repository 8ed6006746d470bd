/*
 * Singleton preview tank for the simulation. EquipItem places and rotates the child weapon slot by
 * item type and toggles the tank's own sprite. It then posts an event through EventManager and
 * hands the item data to the child EquipableItem with simulation attacks on.
 */
using UnityEngine;

public class SimultaionTank : MonoBehaviour
{
    static SimultaionTank instance;
    public static SimultaionTank Instance => instance;
    Vector3 slotFirstPos = new Vector3(0, 0.3f, 0f);
    Vector3 offesetForTank = Vector3.up * 0.2f;
    Vector3 offesetForDrone = Vector3.up * 0.8f + Vector3.right * 0.2f;
    Vector3 offesetForWeapon = Vector3.zero;

    private void Awake()
    {
        // A second instance destroys its own GameObject at once and stops, so the first stays
        // registered. Awake expects child 0 to be the weapon slot and child 1 the enemy anchor.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;

        if (item == null)
        {
            item = GetComponentInChildren<EquipableItem>();
        }

        sr = GetComponent<SpriteRenderer>();
        simulationSlotTrs = transform.GetChild(0).transform;
        simulationEnemyTrs = transform.GetChild(1).transform;
    }


    int promotionLevel = 0;
    public int PromotionLevel
    {
        get => promotionLevel;
        set
        {
            // Clamped to 0–2, so 5 becomes 2 and -1 becomes 0.
            promotionLevel = Mathf.Clamp(value, 0, 2);
        }
    }
    [SerializeField] EquipableItem item;
    private SpriteRenderer sr;
    Transform simulationSlotTrs;
    Transform simulationEnemyTrs;
    public DataWeaponItem data;

    public void EquipItem(DataWeaponItem data)
    {
        switch (data.itemType)
        {

            case ItemType.Drone:
                // The drone slot sits at (0.2, 1.1, 0), tilted 20 degrees. A tank item sits at (0,
                // 0.5, 0) and hides this tank's own sprite. Main guns sit at the origin, and other
                // types sit at (0, 0.3, 0).
                SetSlotPos(slotFirstPos + offesetForDrone);
                SetDirToEnemy(20f);
                sr.enabled = true;
                break;
            case ItemType.MainGun:
                SetSlotPos(Vector3.zero);
                SetDirToEnemy(0f);
                sr.enabled = true;
                break;
            case ItemType.Tank:
                SetSlotPos(slotFirstPos + offesetForTank);
                SetDirToEnemy(0f);
                sr.enabled = false;
                break;
            default:
                SetSlotPos(slotFirstPos);
                SetDirToEnemy(0f);
                sr.enabled = true;
                break;
        }
        EventManager.Instance.EventPost(ConstValue.EventPushBullet, this);
        this.data = data;
        item.SetItemData(data);
        item.SetSimulationAttak(true);

    }

    void SetSlotPos(Vector3 pos)
    {
        simulationSlotTrs.localPosition = pos;
    }

    void SetDirToEnemy(float angle)
    {
        simulationSlotTrs.localRotation = Quaternion.Euler(0, 0, angle);
    }
}
