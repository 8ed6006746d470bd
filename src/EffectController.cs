using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class EffectController : MonoBehaviour, IPoolableObj {
	[SerializeField]
	private Transform transform;

	public SpriteByIndex spriteByIndex;

	public int effectIndex;

	#region // setting ===================

	private EffectPool pool;

	#endregion

	#region // init =====================

#if UNITY_EDITOR
	void OnValidate() {
		if (this.transform == null)
			this.transform = GetComponent<Transform>();
	}
#endif

	// Use this for initialization
	void Awake () {
		if (this.transform == null)
			this.transform = GetComponent<Transform>();

	}
    #endregion

    #region // set ===============================

    public void PushItSelf() {
		SetParent(null);
		Push();
	}

	public void SetSpriteIndex (int index) {
		if(spriteByIndex != null)
			spriteByIndex.SetIndex(index);
	}

	public void SetPosition(Vector3 pos) {
		this.transform.position = pos;
	}

	public void SetLocalPosition(Vector3 pos) {
		this.transform.localPosition = pos;
	}

	public void SetScale(Vector3 scaleV) {
		this.transform.localScale = scaleV;
	}

	public void LookAt(Vector3 up) {
		this.transform.up = up;
	}

	public void SetParent(Transform trs) {
		this.transform.SetParent(trs);
	}
	#endregion // ==============================


	#region // pool contorl ==========================

	public void SetPool(Component pool) {
		this.pool = pool as EffectPool;
	}

	public void Push(float delay = 0f) {
		if (delay > 0f) {
			StartCoroutine(IePushInsec(delay));
		} else {
			pool.Push(this);
		}
		
	}

	private IEnumerator IePushInsec(float delay)
	{
		float nowTime = 0f;
		while(nowTime < delay)
		{
			nowTime += Time.deltaTime;
			yield return null;
		}
			
		pool.Push(this);
	}
	#endregion
}
