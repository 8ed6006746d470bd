using UnityEngine;

/// <summary>
/// An object handed out by a GenericObjectPool. The pool calls SetPool on each copy it makes, so
/// the copy can give itself back with Push.
/// </summary>
public interface IPoolableObj
{
    void SetPool(Component pool);

    /// <summary>
    /// Returns this object to its pool. Implementers decide whether they honour the delay.
    /// </summary>
    void Push(float delay = 0);
}
