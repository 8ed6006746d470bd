/*
 * Drives a drone that sits in a slot group in the UI and moves out into play during a game. On
 * game start it is re-parented under a rotation anchor, which is created under TankManager if none
 * is assigned. It then either chases a point that spins with the anchor or, for item indexes 8 and
 * 9, follows enemies and the boss. On game end, or forced end, IsOnGame turns false so every
 * coroutine loop exits. The anchor is then reset, and the drone returns to its slot at the
 * recorded firstPos and firstRot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BaseDron : MonoBehaviour
{

    /// <summary>
    /// Hides the inherited transform member, so every use inside this class reads this field; Awake
    /// and OnValidate fill it from GetComponent when unset.
    /// </summary>
    [SerializeField]
    private Transform transform;

    [SerializeField]
    private float spinSpeed = 1f;
    [SerializeField]
    private int spinDir = 1;

    [SerializeField]
    private GameObject SlotGroup;
    private Transform slotGroupTrs;
    private Transform SlotGroupTrs
    {
        get
        {
            if (slotGroupTrs == null)
            {
                slotGroupTrs = SlotGroup.transform;
            }
            return slotGroupTrs;
        }
    }

    [SerializeField]
    private GameObject rotationAnchorObj;

    /// <summary>
    /// Rest pose inside the slot group, restored at game end and captured by the inspector toggle
    /// in OnValidate.
    /// </summary>
    [SerializeField]
    private Vector3 firstPos;
    [SerializeField]
    private Vector3 firstRot;

    private const string dronAnchorObjName = "DronAnchor";

    private DronSlot dronSlot;
    private DronSlot DronSlot
    {
        get
        {
            if (dronSlot == null)
            {
                dronSlot = GetComponent<DronSlot>();
            }
            return dronSlot;
        }
    }

    private Transform rotaionAnchorTrs;
    private Transform RotainAnchorTrs
    {
        get
        {
            if (rotaionAnchorTrs == null)
            {
                rotaionAnchorTrs = RotationAnchorObj.transform;

            }
            return rotaionAnchorTrs;
        }
    }

    private const string followPoinObjNameForm = "FollowPoint{0}";
    private Transform followPointTrs;
    /// <summary>
    /// Created on first use: placed at the drone's position, then moved under the anchor keeping
    /// its world position, so it keeps the drone's offset and circles with the spinning anchor. Its
    /// name uses its sibling index under the drone, taken before that move.
    /// </summary>
    private Transform FollowPointTrs
    {
        get
        {
            if (followPointTrs == null)
            {
                var newObj = new GameObject();
                newObj.transform.SetParent(transform);

                followPointTrs = newObj.transform;
                followPointTrs.localPosition = Vector3.zero;
                
                followPointTrs.SetParent(RotainAnchorTrs);

                newObj.name = string.Format(followPoinObjNameForm,followPointTrs.GetSiblingIndex());
            }
            return followPointTrs;
        }
    }

    [SerializeField]
    private bool IsNeedToResetFirstPosAndRot = false;

    /// <summary>
    /// True only for an equipped item with itemIndex 8 or 9; the DronSlot property call fills the
    /// dronSlot field that the later lines read.
    /// </summary>
    private bool IsDetectingEnemy
    {
        get
        {
            if (DronSlot == null)
            {
                return false;
            }

            if (dronSlot.equipedItemData == null)
            {
                return false;
            }

            var dronIndex = dronSlot.equipedItemData.itemIndex;

            return dronIndex == 8 || dronIndex == 9;
        }
    }
    private GameObject RotationAnchorObj
    {
        get
        {
            // rotationAnchorObj must be assigned before InitAnchor, because InitAnchor reaches
            // this getter again through RotainAnchorTrs.
            if (rotationAnchorObj == null)
            {
                GameObject dronAnchor = new GameObject(dronAnchorObjName);
                dronAnchor.transform.SetParent(TankManager.Instance.transform);

                rotationAnchorObj = dronAnchor;

                InitAnchor();
            }
            return rotationAnchorObj;
        }
    }

    private bool IsOnGame = false;

    private void Awake()
    {
        if (transform == null)
        {
            transform = GetComponent<Transform>();
        }
    }

    private void OnValidate()
    {
        // Ticking the flag in the inspector records the current local position and rotation as the
        // rest pose, then unticks itself.
        if(IsNeedToResetFirstPosAndRot)
        {
            firstPos = transform.localPosition;
            firstRot = transform.localRotation.eulerAngles;

            IsNeedToResetFirstPosAndRot = false;
        }

        if (transform == null)
        {
            transform = GetComponent<Transform>();
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (poster) =>
        {
            EventListenGameStart();
        }));

        // One EventData is shared by the normal and forced end events, so both run the same reset.
        EventData gameEndEvent = new EventData(gameObject, (poster) =>
        {
            EventListenGameEnd();
        });


        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, gameEndEvent);
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, gameEndEvent);
    }

    protected virtual void EventListenGameStart()
    {
        // A slot whose TankSlot has no item does nothing for the whole game.
        if (GetComponent<TankSlot>().item == null)
        {
            return;
        }

        IsOnGame = true;

        transform.SetParent(RotainAnchorTrs);

        if(IsDetectingEnemy)
        {
            AutoDetectingEnemy();
        }
        else
        {
            StartFollowPoint(FollowPointTrs);
        }

        StartSpinDron();
    }
    Coroutine followCor;
    private void AutoDetectingEnemy()
    {
        // Stopping the previous coroutine keeps a single follow routine running, which matters
        // because all of them write refVec for SmoothDamp.
        if (followCor != null) StopCoroutine(followCor);

        followCor = StartCoroutine(IeAutoDectingEnemy());
    }

    private float followOffset = 0.9f;
    Vector3 refVec = Vector3.zero;
    private float followTime = 1f;
    IEnumerator IeAutoDectingEnemy()
    {
        followOffset = DronSlot.equipedItemData.itemIndex == 8 ? 1.2f : 0;
        // The line above is overwritten here, so each run uses a random offset between 1 and 1.6
        // units.
        followOffset = Random.Range(1f, 1.6f);

        // Detached so the drone moves in world space instead of being carried by the spinning
        // anchor.
        transform.SetParent(null);
        var waitRealMonsterSpawned = new WaitUntil(() => MonsterSpawnManager.Instance.ingameEnemies.Count > 0);
        
        yield return waitRealMonsterSpawned;

        var followerTrs = MonsterSpawnManager.Instance.ingameEnemies[0].transform;

        while (IsOnGame)
        {
            // A target that went inactive is replaced by a random entry once the enemy list is
            // non-empty. While the current target stays active, an existing boss takes over.
            if (!followerTrs.gameObject.activeInHierarchy)
            {
                while(IsOnGame && MonsterSpawnManager.Instance.ingameEnemies.Count < 1)
                {
                    yield return null;
                }
                if (!IsOnGame) break;

                var rndIndex = Random.Range(0, MonsterSpawnManager.Instance.ingameEnemies.Count);
                followerTrs = MonsterSpawnManager.Instance.ingameEnemies[rndIndex].transform;
            }
            else if (MonsterSpawnManager.Instance.CurrentBoss != null)
            {
                followerTrs = MonsterSpawnManager.Instance.CurrentBoss.transform;
            }

            var directVec = followerTrs.position - transform.position;
            // Aims at a point followOffset units short of the target along the line from the
            // drone. For example, a target 5 units away with offset 1.2 gives a goal 3.8 units
            // ahead. SmoothDamp reaches it in about followTime seconds, and transform.up keeps the
            // drone facing the target.
            transform.position = Vector3.SmoothDamp(transform.position, followerTrs.position - (directVec.normalized * followOffset), ref refVec, followTime);
            transform.up = directVec;

            yield return null;
        }

        followCor = null;
    }

    private void StartFollowPoint(Transform followerTrs)
    {
        if (followCor != null) StopCoroutine(followCor);

        followCor = StartCoroutine(IeStartFollowPoint(followerTrs));
    }

    IEnumerator IeStartFollowPoint(Transform followerTrs)
    {
        // Runs before the first yield, so the drone is detached within StartFollowPoint and trails
        // the spinning point with lag.
        transform.SetParent(null);

        while (IsOnGame)
        {
            var directVec = followerTrs.position - transform.position;
            transform.position = Vector3.SmoothDamp(transform.position, followerTrs.position, ref refVec, followTime);
            transform.up = directVec;

            yield return null;
        }

        followCor = null;
    }

    private void EventListenGameEnd()
    {
        // Cleared first so every coroutine exits at its next loop check without moving the drone
        // after the pose is restored below.
        IsOnGame = false;

        InitAnchor();

        transform.SetParent(SlotGroupTrs);

        transform.localPosition = firstPos;
        transform.localRotation = Quaternion.Euler(firstRot);
    }

    private void InitDron()
    {
        InitAnchor();
    }

    private void InitAnchor()
    {
        // Zeroes the anchor relative to its parent, so the next game starts with an unrotated
        // anchor and follow point.
        RotainAnchorTrs.localPosition = Vector3.zero;
        RotainAnchorTrs.localRotation = Quaternion.Euler(Vector3.zero);
    }

    private void StartSpinDron()
    {
        if (spinCor != null) StopCoroutine(spinCor);

        spinCor = StartCoroutine(IeSpinDron());
    }

    Coroutine spinCor;
    IEnumerator IeSpinDron()
    {
        while (IsOnGame)
        {
            // Transform.Rotate takes degrees, so spinSpeed 1 turns about one degree per second; a
            // spinDir of -1 reverses the direction.
            RotainAnchorTrs.Rotate(Vector3.back * spinDir, Time.deltaTime * spinSpeed);
            yield return null;
        }

        spinCor = null;
    }
}
