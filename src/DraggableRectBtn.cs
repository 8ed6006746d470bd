/*
 * A button inside a scroll rect that can hand the gesture over to dragging. Pointer down records
 * the start position and posts EventClickOther with the parent item's linkedBtn. The first exit
 * after an unclicked press starts the drag only if the movement was steep enough upward.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class DraggableRectBtn : ScrollRectBtn  
{ 
	private DraggableItemBtn btn;

	private bool isUp;

	private bool isDownForDrag;

	private bool isClicked;

	private Vector2 firstPos;

	private Vector2 exitPos;

	protected override void Start() {
		base.Start();

		btn = GetComponentInParent<DraggableItemBtn>();
	}

	public override void OnPointerClick(PointerEventData eventData) {

		base.OnPointerClick(eventData);

		isClicked = true;

	}

	public override void OnPointerDown(PointerEventData eventData) {

		base.OnPointerDown(eventData);

		isClicked = false;
		isDownForDrag = true;

		firstPos = eventData.position;
		isUp = false;

		EventManager.Instance.EventPost(ConstValue.EventClickOther, btn.linkedBtn);
	}

	public override void OnPointerUp(PointerEventData eventData) {

		base.OnPointerUp(eventData);
	}

	public override void OnPointerExit(PointerEventData eventData) {

		base.OnPointerExit(eventData);

		// isUp is reset only on pointer down, so only the first exit after each press is
		// evaluated.
		if(!isUp) {
			isUp = true;
			if(!isClicked && isDownForDrag) {

				exitPos = eventData.position;

				Vector2 dir = exitPos - firstPos;
				Vector2 dirNorm = dir.normalized;

				// For example, dir (1, 1) gives a ratio of 1 and starts the drag, while dir (4, 1)
				// gives 0.25 and returns. Any downward exit gives a negative ratio and also
				// returns. A straight-up exit divides by zero and yields infinity, which still
				// starts the drag.
				if (dirNorm.y / Mathf.Abs(dirNorm.x) < 0.3f)
				{
					return;
				}
								
				btn.OnPointDownForStartDragInSec(0);

				exitPos = firstPos = Vector2.zero;
				isDownForDrag = false;
				isClicked = false;
			}
		}
	}
}
