/*
 * A pooled weapon object that shows its item data's sprites, fires pooled bullets and, for main
 * guns, sweeps back and forth during a game. Listeners registered in Start drive it. Game start
 * restarts firing and rotation. Game end stops them and reports the damage total. Firing either
 * repeats per volley or fires once and keeps the bullets alive. Clicking it outside a game and
 * outside every panel detaches it from its tank slot and hands the item to the drag object.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class EquipableItem : Item, IPoolableObj {

    /// <summary>
    /// Cached in Awake and used for all positioning and rotation below.
    /// </summary>
    private Transform transform;
    /// <summary>
    /// Moved to each shoot position, and rotated to the matching direction, right before a bullet
    /// is fired from it.
    /// </summary>
    [SerializeField]
    private Transform shootPosTrs;
    /// <summary>
    /// Only the first GetCountOfSprites entries are used. The array needs at least that many.
    /// </summary>
    [SerializeField]
    private SpriteRenderer[] spriteRenderes;

    [Space]
    [SerializeField]
    private TankSlot linkedSlot;

    public bool IsHiddenWeapon = false;

    private bool isAbleToShootNow = true;

    private double totalDamageFromCurrentGame = 0;
    /// <summary>
    /// Reset at game start and reported to GunDamageCalculator at game end. The setter caps the
    /// value at Double.MaxValue.
    /// </summary>
    public double TotalDamageFromCurrentGame {
        get {
            return totalDamageFromCurrentGame;
        }
        set {
            totalDamageFromCurrentGame = System.Math.Min(value, Double.MaxValue);
        }
    }
    #region unity method
    public ItemType GetEquipableType() {
        return data.itemType;
    }

    public void InitItem() {
        //스프라이트 갯수만큼 켜주고 아닌거는 꺼준다 =>Equip일때
        for (int i = 0; i < spriteRenderes.Length; i++) {
            // Renderers past the sprite count are switched off.
            spriteRenderes[i].gameObject.SetActive(i < GetCountOfSprites());
        }
        InitSortingOrder();
        name = data.itemName;
    }
    /// <summary>
    /// Sorting order is rootOrder + 2 * sprite index, plus 3 for main guns, plus the slot's order.
    /// For example, a main gun's second sprite with root 9 in a slot of order 10 gets 9 + 3 + 2 +
    /// 10 = 24.
    /// </summary>
    public void InitSortingOrder(int rootOrder = 9) {

        var tempOrder = 0;
        for (int i = 0; i < GetCountOfSprites(); i++) {
            spriteRenderes[i].sprite = GetItemSpriteByIndex(i);
            if (GetEquipableType().Equals(ItemType.MainGun)) {
                tempOrder = rootOrder + 3 + (i * 2);
            }
            else {
                tempOrder = rootOrder + (i * 2);
            }

            //주무기 서브무기 특수무기 Slot 따라 Order수정
            if (linkedSlot != null) {
                tempOrder += linkedSlot.sortingOrder;
            }

            spriteRenderes[i].sortingOrder = tempOrder;

        }
    }

    private void Awake() {
        transform = GetComponent<Transform>();
    }
    /// <summary>
    /// Listeners registered on start: the start restarts firing and resets damage, the end reports
    /// this game's damage, and the forced end only stops and cleans up.
    /// </summary>
    void Start() {

        //게임 시작
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(this.gameObject,
        (poster) => {
            // StopAllCoroutines also kills any pause coroutine without running its cleanup, so
            // stopAttckCor is cleared here to keep IsStopAttackForWhile accurate.
            StopAllCoroutines();
            stopAttckCor = null;
            StartAttack();
            StartCoroutine(IeStartRotation());
            SetSrSortingLayerId(0);
            TotalDamageFromCurrentGame = 0;
        }));
        //게임 종료=타이머가 종료되면~
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, new EventData(this.gameObject,
        (poster) => {
            StopAllCoroutines();
            stopAttckCor = null;
           
            ResetRotation();
            PushChildeEffect();
            // Reported after the coroutines stop, so no further volleys are fired for this game.
            GunDamageCalculator.Instance.PushGunDmgList(GetItemData(), TotalDamageFromCurrentGame);
        }));
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, new EventData(this.gameObject,
       (poster) => {
           StopAllCoroutines();
           stopAttckCor = null;
           ResetRotation();
           PushChildeEffect();
       }));
    }
    /// <summary>
    /// Returns the pause effect to its pool, if one is attached, and forgets it.
    /// </summary>
    void PushChildeEffect() {
        if (childEffect != null) {
            childEffect.PushItSelf();
        }
        childEffect = null;
    }
    #endregion

    #region Shooting Logic
    Coroutine attackCor;
    Coroutine stopAttckCor;

    EffectController childEffect;

    /// <summary>
    /// Replaces any running attack coroutine instead of stacking a second one.
    /// </summary>
    public void StartAttack() {

        if (attackCor != null) {
            StopCoroutine(attackCor);
        }
        attackCor = StartCoroutine(IeStartAttack());
    }
    /// <summary>
    /// Stops firing and pushes back bullets kept in childBullets, which only the fire-once mode
    /// fills.
    /// </summary>
    public void StopAttack() {

        if (attackCor != null) {
            StopCoroutine(attackCor);
        }
        if(childBullets != null) {
            for (int i = 0; i < childBullets.Count; i++) {
                childBullets[i].PushBullet(BaseBullet.EBulletState.Etc);
            }
        }
    }

    public void SetSrAlpa(float alpa = 1) {
        for (int i = 0; i < GetCountOfSprites(); i++) {
            var tempColor = spriteRenderes[i].color;
            tempColor.a = alpa;
            spriteRenderes[i].color = tempColor;
        }
    }
    public void SetSrSortingLayerId(int sortingID = 0) {
        for (int i = 0; i < GetCountOfSprites(); i++) {
            spriteRenderes[i].sortingLayerID = sortingID;
        }
    }
    /// <summary>
    /// Reparents to the slot and zeroes the local pose. The slot's sorting order only applies on
    /// the next InitSortingOrder.
    /// </summary>
    public void SetLinkedSlot(TankSlot slot) {
        linkedSlot = slot;
        transform.SetParent(slot.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    public bool IsStopAttackForWhile {
        get {
            return stopAttckCor != null;

        }
            
    }
    /// <summary>
    /// Restarting replaces the remaining pause time with the new duration.
    /// </summary>
    public void StopAttackForAWhile(float duration) {
        if (stopAttckCor != null) {
            StopCoroutine(stopAttckCor);
        }
        stopAttckCor = StartCoroutine(IeStopAttackForAWhile(duration));
    }
    IEnumerator IeStopAttackForAWhile(float duration) {

        // Attaches a pooled effect for the pause and records it as childEffect, so a game end can
        // push it back early.
        var stopEffect = NewObjectPoolManager.Instance.GetEffectByIndex(15);
        stopEffect.SetPosition(transform.position);
        stopEffect.SetParent(transform);
        stopEffect.Push(duration);
        childEffect = stopEffect;

        StopAttack();
        float nowTime = 0;
        // Waits the duration using scaled frame time, then resumes firing and clears the handle.
        while (nowTime < duration) {
            nowTime += Time.deltaTime;
            yield return null;
        }
        StartAttack();
        stopAttckCor = null;
    }

    void OnMouseDown() {
        UnequipItemProcess();
    }
    /// <summary>
    /// Refused during ranking, during a game and while any listed panel or popup is open.
    /// </summary>
    public void UnequipItemProcess() {
        if (RankingManager.Instance) {
            return;
        }
        if (TankManager.Instance.IsPlayingGame) {
            return;
        }
        if (AlertManager.Instance.IsAnyAlertOn) {
            return;
        }
        if (PopUpManager.Instance.IsPopupOn()) {
            return;
        }
        if (SettingManager.Instance.IsSettingPanelOn) {
            return;
        }
        if (SlotMachineManager.Instance.IsRoulettePageOn) {
            return;
        }
        if (ShopManager.Instance.IsShopActive) {
            return;
        }
        if (LotteryManager.Instance.IsLotteryPanelOn) {
            return;
        }
        if (RankGroupManager.Instance.IsRankPanelOn) {
            return;
        }
        if (PlanetManager.Instance && PlanetManager.Instance.IsPlanetPanelOn) {
            return;
        }
        if (linkedSlot == null) {
            return;
        }
        StopAllCoroutines();
        stopAttckCor = null;
        // StartDrag must run before UnequipItem, because UnequipItem sets linkedSlot to null and
        // the drag object needs it.
        StartDrag();
        UnequipItem();
    }
    void StartDrag() {
        NewObjectPoolManager.Instance.dragItem.StartDrag(data, linkedSlot);

    }
    void UnequipItem() {
        //++linkedSlot 탈착
        linkedSlot.UnEquipItem(true);
        linkedSlot = null;
    }

    const string bulletNameFormat = "bulletFrom_{0}";

    WaitForSeconds waitForNextAttack;
    WaitForSeconds waitForNextBullet;

    List<BaseBullet> childBullets;
    /// <summary>
    /// Multiplies every wait, so values above 1 slow firing. For example, a 0.8 s delay at rate 0.5
    /// waits 0.4 s. Falls back to 1 when no TankManager exists.
    /// </summary>
    private float AttackSpeedRate {
        get {
            if (TankManager.Instance) {
                return TankManager.Instance.AttackSpeedRate;
            }
            return 1;
        }
    }
    IEnumerator IeStartAttack() {

        var data = GetItemData();
        float nowTime = 0;

        if (data.containBullet == null) {
            yield break;
        }

        // Prepares childBullets for non-tank items whose bullet needs a parent. The repeating
        // branch below never adds to it.
        if (!data.itemType.Equals(ItemType.Tank) && data.containBullet.IsNeedSetParent) {
            if (childBullets == null) {
                childBullets = new List<BaseBullet>();
            }
            else {
                childBullets.Clear(); //만일을 대비해서 리스트를 정리해준다.
            }
        }
        // Repeating mode. Each loop waits delay * rate, then fires each shoot position with the
        // gap between them. For example, 3 positions with delay 1 and gap 0.1 fire at 1.0, 1.1 and
        // 1.2 s, then wait until 1.3 s before the next 1 s delay.
        if (GetItemData().shootDelay > 0) { //발사딜레이가 0이 넘으면 딜레이마 다 쏨
            while (this.gameObject.activeInHierarchy) {
                nowTime = 0;
                while (nowTime < data.shootDelay * AttackSpeedRate) {
                    nowTime += Time.deltaTime;
                    yield return null;
                }

                //새로운 총알 생성
                for (int i = 0; i < data.shootPos.Length; i++) {
                    CreateBullet(i);
                    nowTime = 0;
                    while (nowTime < data.shootDelayBtwMultiBullet * AttackSpeedRate) {
                        nowTime += Time.deltaTime;
                        yield return null;
                    }
                }
            }
        }
        else { //발사딜레이가 0 이하이면 한번만 쏘고
            if (childBullets == null) {
                childBullets = new List<BaseBullet>();
            }
            else {
                childBullets.Clear(); //만일을 대비해서 리스트를 정리해준다.
            }
            // Fire-once mode. While the pooled bullet is not active, it retries each frame with a
            // fresh bullet, then keeps it so StopAttack and PushChildBullet can push it back.
            for (int i = 0; i < GetItemData().shootPos.Length; i++) {
                var bullet = CreateBullet(i);
                while (!bullet.gameObject.activeInHierarchy) {
                    yield return null;
                    bullet = CreateBullet(i);
                }
                childBullets.Add(bullet);
            }
        }
    }

    /// <summary>
    /// Degrees per second passed to Transform.Rotate.
    /// </summary>
    float rotationSpeed = 60;


    [Header ("default = 1, none = 0, other dir = -1")]
    [SerializeField]
    float rotationDir = 1;

    /// <summary>
    /// Sweep width in degrees. A value of 360 or more spins continuously instead of sweeping.
    /// </summary>
    [SerializeField]
    float rotaionAngle = 180;

    void SetRotationDirection(float rotationDir = 1, float rotaionAngle = 180) {
        this.rotationDir = rotationDir;
        this.rotaionAngle = rotaionAngle;
    }

    /// <summary>
    /// The slot's direction and angle override the serialized values. Only main guns with a
    /// non-zero direction rotate.
    /// </summary>
    IEnumerator IeStartRotation() {

        if (linkedSlot == null) {
            yield break;
        }
        SetRotationDirection(linkedSlot.linkedItemRotationDir, linkedSlot.linkedRotaionAngleAmount);
        if (!GetItemData().itemType.Equals(ItemType.MainGun)) {
            yield break;
        }
        if(rotationDir == 0) {
            yield break;
        }
        // Starting at half the angle makes the first swing go from the rest pose to one edge.
        // After that, full swings reverse at each edge. With 180, the gun turns 90 degrees, then
        // 180 back, and so on. The reversing frame does not rotate.
        var rotateAmount = rotaionAngle * 0.5f;

        while (this.gameObject.activeInHierarchy) {
            yield return null;
            if (rotaionAngle >= 360) {
                transform.Rotate(Vector3.forward * rotationSpeed * rotationDir * Time.deltaTime);
                continue;
            }

            if (rotateAmount > rotaionAngle) {
                rotationDir = -rotationDir;
                rotateAmount = 0;
            }
            else {
                transform.Rotate(Vector3.forward * rotationSpeed * rotationDir * Time.deltaTime);
                rotateAmount += rotationSpeed * Time.deltaTime;
            }
        }
    }

    void ResetRotation() {
        transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    /// <summary>
    /// Takes a pooled bullet matching the contained bullet's index, links it to this item, aims it
    /// from the given shoot position and applies the scale. Returns null when there is no contained
    /// bullet.
    /// </summary>
    BaseBullet CreateBullet(int index) {
        var data = GetItemData();
        if (data.containBullet == null) {
            return null;
        }
        var bulletIndex = data.containBullet.GetBulletData().bulletIndex;

        var bullet = NewObjectPoolManager.Instance.GetBulletByIndex(bulletIndex);

        bullet.linkedItem = this;

        shootPosTrs.localPosition = data.shootPos[index];
        if(data.shootDir.Length == data.shootPos.Length) {
            shootPosTrs.localRotation = Quaternion.Euler(data.shootDir[index]);
            bullet.ShootTo(shootPosTrs.up, shootPosTrs.position);
        }
        else {
            bullet.ShootTo(transform.up, shootPosTrs.position);
        }


        bullet.SetBulletScale(data.bulletScale);

        return bullet;

    }
    #endregion
    #region Data, Setup
    Coroutine simulationAttackCor;
    /// <summary>
    /// Uses its own coroutine handle, separate from attackCor. Passing false only stops a running
    /// simulation attack.
    /// </summary>
    public void SetSimulationAttak(bool isSimulationAttack) {

        if (simulationAttackCor != null) {
            StopCoroutine(simulationAttackCor);
        }

        if (!isSimulationAttack) {
            return;
        }
        simulationAttackCor = StartCoroutine(IeStartAttack());
    }
    /// <summary>
    /// Reinitialises renderers, sprites and sorting for the new data.
    /// </summary>
    public override void SetItemData(DataWeaponItem data) {
        base.SetItemData(data);
        InitItem();
    }

    public void PushChildBullet() {
        if (childBullets == null) {
            return;
        }
        if (childBullets.Count < 0) {
            return;
        }
        // Only bullets still active are pushed back.
        for (int i = 0; i < childBullets.Count; i++) {
            if (childBullets[i].gameObject.activeInHierarchy) {
                childBullets[i].PushBullet(BaseBullet.EBulletState.Etc);
            }
        }
    }

    #endregion

    #region Pool
    EquipableItemPool pool;
    public void SetPool(Component pool) {
        // The as cast leaves pool null for any component that is not an EquipableItemPool.
        this.pool = pool as EquipableItemPool;
    }
    /// <summary>
    /// delay is ignored; the item is returned to the pool immediately.
    /// </summary>
    public void Push(float delay = 0) {
        pool.Push(this);
    }
    #endregion

}
