/*
 * Keeps four edge markers. UpdateArea repositions them and reads their coordinates as a rectangle,
 * which CheckIsInsideOfArea then tests points against, widened by an optional margin.
 */
using UnityEngine;

public class UnmoveableAreaGroup : MonoBehaviour
{
    [SerializeField] UnmoveableArea[] unmoveableAreas;


    float minX;
    float maxX;
    float minY;
    float maxY;

    private void OnValidate()
    {
        // This runs in the editor and fills the array from children, in hierarchy order, only when
        // it is empty, so an order set by hand is kept.
        if (unmoveableAreas == null || unmoveableAreas.Length < 1)
        {
            unmoveableAreas = GetComponentsInChildren<UnmoveableArea>();
        }
    }

    public void UpdateArea()
    {
        foreach (var v in unmoveableAreas)
        {
            v.UpdateArea();
        }

        // Bounds are read by index: 2 gives left x, 3 right x, 1 bottom y, 0 top y. The array
        // needs at least these four entries, and UpdateArea must run before any check.
        minX = unmoveableAreas[2].transform.position.x;
        maxX = unmoveableAreas[3].transform.position.x;
        minY = unmoveableAreas[1].transform.position.y;
        maxY = unmoveableAreas[0].transform.position.y;
    }

    public bool CheckIsInsideOfArea(Vector3 pos,float errorRange=0)
    {
        float posX = pos.x;
        float posY = pos.y;
        // The comparisons are strict, so points exactly on an edge count as outside. With minX 0,
        // maxX 10 and errorRange 1, x is accepted from just above -1 to just below 11.
        if (minX-errorRange< posX && maxX+ errorRange > posX && minY- errorRange < posY && maxY+ errorRange > posY)
            return true;
        return false;
    }
}
