using UnityEngine;

public abstract class PoolingObj<T> : MonoBehaviour where T : Component
{
	public GenericObjectPool<T> pool;

	/// <summary>
	/// A null argument is ignored and the previous pool is kept.
	/// </summary>
	public void SetPool(GenericObjectPool<T> pool)
	{
		if (pool != null)
		{
			this.pool = pool;
		}
	}

	/// <summary>
	/// 오브젝트 풀로 반납하는 메서드
	/// </summary>
	public void Push()
	{
		// Requires a pool to be set and this object to be of type T.
		pool.Push(this as T);
	}

	/// <summary>
	/// delay 초 뒤에 풀로 반납하는 메서드
	/// </summary>
	public void Push(float delay)
	{
		pool.Push(this as T, delay);
	}
}
