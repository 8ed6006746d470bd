/*
 * Unnormalized vector from this transform to a target, e.g. (1,0,0) to (4,4,0) gives (3,4,0).
 */
using UnityEngine;

public static class TransfromExtension
{
    public static Vector3 DirectionTo(this Transform thisTrs, Transform targetTrs)
    {
        return targetTrs.position - thisTrs.position;
    }
    public static Vector3 DirectionTo(this Transform thisTrs, Vector3 targetPos)
    {
        return targetPos - thisTrs.position;
    }

}
