/*
 * When UpdateArea is called, places the object at the centre of one edge of the main camera's
 * view, plus a serialized offset. The group component reads these positions as bounds.
 */
using UnityEngine;
using UnityEngine.UI;

public class UnmoveableArea : MonoBehaviour
{
    public AreaDir direction;

    [SerializeField]
    private Vector3 offset = Vector3.zero;

    private Camera mainCamera;

    private void Awake()
    {
        // The camera is cached here, so UpdateArea keeps using whichever camera was main at Awake
        // and must not run before it.
        this.mainCamera = Camera.main;
    }
    public void UpdateArea()
    {

        // Any direction outside these four cases leaves the position unchanged.
        switch (this.direction)
        {
            case AreaDir.Top:
                // Viewport coordinates run from 0 to 1, so (0.5, 1) is top-centre, (0, 0.5) is
                // left-centre, and so on.
                this.transform.position = this.ViewToWorldPos(new Vector3(0.5f, 1f, 0f)) + this.offset;
                break;
            case AreaDir.Bot:
                this.transform.position = this.ViewToWorldPos(new Vector3(0.5f, 0f, 0f)) + this.offset;
                break;
            case AreaDir.Left:
                this.transform.position = this.ViewToWorldPos(new Vector3(0f, 0.5f, 0f)) + this.offset;
                break;
            case AreaDir.Right:
                this.transform.position = this.ViewToWorldPos(new Vector3(1f, 0.5f, 0f)) + this.offset;
                break;
        }

    }

    private Vector3 ViewToWorldPos(Vector3 viewPos)
    {
        return this.mainCamera.ViewportToWorldPoint(viewPos);
    }
}
