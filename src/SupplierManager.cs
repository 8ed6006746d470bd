/*
 * Keeps the supply boxes for a game: one second after the in-game start event it spawns a fixed
 * number of boxes at random on-screen spots, and either end event destroys them. Each destroyed
 * box removes itself here, and when the last one is gone during a game the manager posts the
 * tank-destroyed and game-end events. Spawn managers ask it for the nearest live box as a target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SupplierManager : MonoBehaviour
{
    static SupplierManager instance;
    [SerializeField]
    int spawnBoxCount = 3;

    [SerializeField]
    SupplyBox boxObj;

    List<SupplyBox> boxes;

    public static SupplierManager Instance
    {
        get
        {
            return instance;
        }
    }

    private void Awake()
    {
        // A second instance destroys its own object, so Instance keeps pointing at the first.
        if (instance)
        {
            DestroyImmediate(gameObject);
            return;
        }
        instance = this;
    }

    Camera mainCamera
    {
        get
        {
            return CameraController.Instance.targetCamera;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        boxes = new List<SupplyBox>();
        EventManager.Instance.AddListener(ConstValue.EventInGameStart, new EventData(gameObject, (arg0) => StartCoroutine(IeGameStart())));
        // One listener object serves both the normal and the forced end, so either clears every box.
        EventData ed = new EventData(gameObject, (arg0) => EventGameEnd());
        EventManager.Instance.AddListener(ConstValue.EventInGameEnd, ed);
        EventManager.Instance.AddListener(ConstValue.EventInGameForcedEnd, ed);
    }

    private void EventGameStart()
    {
        boxes.Clear();
        // Each box is added and initialised in the same step, so boxes[i] is always the box just
        // created.
        for (int i = 0; i < spawnBoxCount; i++)
        {
            boxes.Add(CreateBox());
            boxes[i].Init(GetRandomPosByIndex(i));
        }
    }

    private void EventGameEnd()
    {
        // Runs backwards because each SetActiveFalse calls Remove, which shrinks this list during
        // the loop.
        for (int i = boxes.Count - 1; i >= 0; i--)
        {
            boxes[i].SetActiveFalse();
        }
    }

    public void Remove(SupplyBox box)
    {
        if (boxes.Contains(box))
        {
            boxes.Remove(box);
        }
        StartCoroutine(IeCheckIsOnGameThenEnd());
    }

    IEnumerator IeCheckIsOnGameThenEnd()
    {
        yield return null;

        // Posts death then end only while a game is running; the finish from game end clears
        // remaining boxes without posting twice.
        if (boxes.Count < 1 && TankManager.Instance.isOnGame)
        {
            EventManager.Instance.EventPost(ConstValue.EventTankDestory, this);
            EventManager.Instance.EventPost(ConstValue.EventInGameEnd, this);
        }
    }

    public Transform GetCloseBoxOrDefaultTank(Transform from)
    {
        // With no boxes left, monsters are sent to the tank instead.
        if(boxes.Count < 1)
        {
            return TankManager.Instance.transform;
        }
        // Linear scan keeping the closest box; for example, distances 5, 3 and 4 from the source
        // pick the second box.
        float near = Vector3.Distance(boxes[0].transform.position, from.position);
        Transform t = boxes[0].transform;
        for (int i = 1; i < boxes.Count; i++)
        {
            // If the current pick is inactive it is swapped for the next box, whose distance becomes
            // the nearest one.
            if(!t.gameObject.activeInHierarchy)
            {
                t = boxes[i].transform;
                near = Vector3.Distance(boxes[i].transform.position, from.position);
            }
            else
            {
                float distance = Vector3.Distance(boxes[i].transform.position, from.position);
                if (distance < near)
                {
                    t = boxes[i].transform;
                    near = distance;
                }
            }
        }
        return t;
    }

    IEnumerator IeGameStart()
    {
        yield return new WaitForSeconds(1);
        EventGameStart();
    }
    SupplyBox CreateBox()
    {
        // Each box is a fresh clone of the prefab; nothing is pooled.
        return Instantiate(boxObj);
    }

    private Vector3 GetRandomPosByIndex(int index)
    {
        // Viewport x 0.3 to 0.7 and y 0.2 to 0.8 keep boxes away from the screen edges; z 10 is
        // the distance in front of the camera.
        Vector3 v = new Vector3(Random.Range(0.3f, 0.7f),Random.Range(0.2f,0.8f), 10);
        return mainCamera.ViewportToWorldPoint(v);
    }
}
