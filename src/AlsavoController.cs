/*
 * Tracks a pointer drag as a per-frame mouse delta. PointerDown and PointerUp start and stop
 * tracking, Update stores the movement since the previous frame, and the read-only properties
 * expose that delta only while the pointer is held.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class AlsavoController : MonoBehaviour
{
    static AlsavoController instance;
    public static AlsavoController Instance => instance;

    Vector2 prevInputV;
    Vector2 dirV;

    bool isDown = false;

    private void Awake()
    {
        // A second instance destroys its own GameObject, so the first one stays the singleton.
        if (instance)
        {
            DestroyImmediate(this.gameObject);
            return;
        }
        instance = this;
    }

    public void PointerDown()
    {
        prevInputV = Input.mousePosition;
        isDown = true;
    }

    public void PointerUp()
    {
        prevInputV = Input.mousePosition;
        isDown = false;
    }

    private void Update()
    {
        if (isDown)
        {
            dirV = (Vector2)Input.mousePosition - prevInputV;
            Debug.Log(dirV);
            prevInputV = Input.mousePosition;
        }
    }

    public Vector3 NormalDirV => isDown ? dirV.normalized : Vector3.zero;

    public Vector3 DirV => isDown ? dirV : Vector3.zero;

    public bool IsMoving => isDown;
}
