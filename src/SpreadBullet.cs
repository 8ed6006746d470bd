/*
 * A bullet that bursts into a ring of smaller pooled copies on its first trigger. Each copy
 * carries one fewer spread level, so splitting stops once a copy reaches zero.
 */
using UnityEngine;

public class SpreadBullet : BaseBullet {
    public bool isFromTank = true;

    [SerializeField]
    private int cellCount = 20;
    [SerializeField]
    private int maxSpreadCount = 2;
    [SerializeField]
    private int currentSpreadCount = 2;
    bool isAlreadySpread = false;

    [SerializeField]
    private float cellScale = 1f;
    [SerializeField]
    private float cellSpeed = 1.5f;

    [SerializeField]
    private Transform spreadTrs;
    [SerializeField]
    private Vector3 spreadPos = Vector3.zero;

    int promotionLv;


    public override void TriggerCol()
    {
        base.TriggerCol();
        if (isAlreadySpread)
        {
            return;
        }

        if (TankManager.Instance.IsSimulation)
        {
            maxSpreadCount = 1;
        }

        if (currentSpreadCount < 1)
        {
            return;
        }

        Vector3 nowDir = transform.up;
        // Worked example: cellCount 20, promotionLv 1, max 2 and current 2 give 20 + 10 + 0 = 30
        // cells. A child at spread 1 with the same settings gives 20 + 10 + 2 = 32.
        CreateCellByCount(cellCount + (int)((promotionLv) * cellCount * 0.5) + (maxSpreadCount - currentSpreadCount) * 2);
        
        // The loop rotates this bullet between shots, so its original direction is restored here.
        transform.up = nowDir;
    }

    protected override void InitWhenDie()
    {
        base.InitWhenDie();
        // On return to the pool the spread depth goes back to maxSpreadCount. Simulation mode
        // lowers that to 1 on the first trigger.
        currentSpreadCount = maxSpreadCount;
        isAlreadySpread = false;
        isFromTank = true;
        promotionLv = linkedItem.GetItemData().promotionLevelCheckSimulation;
    }


    void CreateCellByCount(int count)
    {
        for (int i = 0; i < count; i++)
        {
            ShootFromMe();

            // Each cell fires along the current facing, then the bullet turns, so cell 0 goes
            // straight ahead. With 20 cells, integer 380 / 20 gives 19 degrees per step.
            SetRotationByCount(i, count);
        }
    }

    public void SetSpreadCount(int spreadCount)
    {
        currentSpreadCount = spreadCount;
    }

    void ShootFromMe()
    {
        SpreadBullet bullet = NewObjectPoolManager.Instance.GetBulletByIndex(data.bulletIndex) as SpreadBullet;

        bullet.linkedItem = linkedItem;
        bullet.isFromTank = false;
        bullet.SetSpreadCount(currentSpreadCount - 1);
        bullet.SetBulletScale(cellScale);
        bullet.SetNoDelay();

        spreadTrs.localPosition = spreadPos;

        bullet.ShootTo(transform.up, spreadTrs.position);
        bullet.LookAt(transform.up);
        bullet.extraSpeed = cellSpeed;

        isAlreadySpread = true;

    }

    void SetRotationByCount(int index, int count)
    {
        transform.localRotation = Quaternion.Euler(Vector3.forward * ((380 / count) * (index)));

    }
}
