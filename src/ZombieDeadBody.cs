/*
 * Records the current world positions of a dead body's parts into firstPos when InitPos is called.
 */
using UnityEngine;

public class ZombieDeadBody : MonoBehaviour
{
    public Transform[] parts;
    public SpriteRenderer[] partSrs;
    public Vector3[] firstPos;
    public void InitPos()
    {
        // The array is sized from parts only when it is null. An existing array keeps its length,
        // and the loop follows firstPos.Length, so parts needs at least that many entries.
        if(firstPos == null)
        {
            firstPos = new Vector3[parts.Length];
        }
        for(int i = 0; i < firstPos.Length; i++)
        {
            firstPos[i] = parts[i].position;
        }
    }
    public void StartDieEffect()
    {
        for(int i = 0; i < parts.Length; i++)
        {
        }
    }
}
