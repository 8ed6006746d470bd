/*
 * Enemy that can grow. ScaleTo restarts a coroutine that eases the scale from 1 toward a target
 * with SmoothDamp, clamped to maxScale, then snaps to the target when the duration ends. Init
 * chains intro animation 0 into 1. The death effect shows only while the object is active.
 */
using System.Collections;
using UnityEngine;

public class IngameMummy : IngameEnemy
{
	[SerializeField] AnimationHelper animationHelper;
	[SerializeField] int maxSpitCount = 10;
	[SerializeField] float maxScale = 3;
	[SerializeField] float scaleDuration = 10;

	Coroutine scaleCor;
	void ScaleTo(float targetScale, float duration)
	{
		// Unity cannot start coroutines on an inactive object, so the request is dropped.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}
		// Stopping the previous run keeps two coroutines from writing the scale at once.
		if (scaleCor != null)
		{
			StopCoroutine(scaleCor);
		}
		scaleCor = StartCoroutine(IeScaleTo(targetScale, duration));
	}
	IEnumerator IeScaleTo(float targetScale, float duration)
	{
		var nowTime = 0f;
		// Every run starts from scale 1, not from the current scale.
		var currentScale = 1f;
		var refV = 0f;
		SetScale(currentScale);
		while (nowTime < duration)
		{
			// The whole duration is passed as the smooth time, so the target is not reached by the
			// end; the SetScale after the loop snaps to it.
			currentScale = Mathf.SmoothDamp(currentScale, targetScale, ref refV, duration);
			SetScale(currentScale);
			nowTime += Time.deltaTime;
			yield return null;
		}
		SetScale(targetScale);
		scaleCor = null;
	}
	void SetScale(float scale)
	{
		// This also caps the final target, e.g. a target of 5 with maxScale 3 ends at 3.
		scale = Mathf.Clamp(scale, 0, maxScale);
		transform.localScale = Vector3.one * scale;
	}

	public override void Init(int stage_index)
	{
		base.Init(stage_index);
		animationHelper.PlayAnimationIndexThenPlayNextIndex(0, 1);
	}
	protected override void ShowDieEffect()
	{
		if (gameObject.activeInHierarchy)
		{
			ShowEffect(4, 0, transform, 1.2f, true);
		}
	}
}
