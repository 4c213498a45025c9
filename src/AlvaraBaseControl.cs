/*
 * Turns pointer down, drag and up events into click, drag and long-press hooks for subclasses.
 * Down records the press, drag reports world-space movement, and up decides on a click and clears
 * the state that Update uses to time a long press.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class AlvaraBaseControl : MonoBehaviour
{
	private const float timeLong = 0.4f;

	private Camera mCanera;

	private bool touched;

	private Vector2 touchDownPosition;

	private Vector3 beforePosition;

	[HideInInspector]
	public bool hasDrag;

	private float touchDuration;

	public Camera MainCamera
	{
		get
		{
			if (mCanera == null)
			{
				mCanera = Camera.main;
			}
			return mCanera;
		}
	}

	private void Update()
	{
		if (touched)
		{
			touchDuration += Time.deltaTime;
			// Once 0.4 s has passed, the hook runs on every frame until release, not just once.
			if (touchDuration >= timeLong)
			{
				Touch_LongTouch();
			}
		}
	}

	public virtual void Touch_Down_Bind(BaseEventData eventData)
	{
		touched = true;
		touchDownPosition = ((PointerEventData)eventData).position;
		beforePosition = MainCamera.ScreenToWorldPoint(((PointerEventData)eventData).position);
	}

	public virtual void Touch_Drag_Bind(BaseEventData eventData)
	{
		Touch_Drag(eventData);
		// The delta runs from the previous drag event to this one in world space, with z dropped;
		// Touch_Drag gets the raw event first.
		Vector3 pDelta = MainCamera.ScreenToWorldPoint(((PointerEventData)eventData).position) - beforePosition;
		pDelta.z = 0f;
		Touch_Drag3D(pDelta);
		beforePosition = MainCamera.ScreenToWorldPoint(((PointerEventData)eventData).position);
		hasDrag = true;
	}

	public virtual void Touch_Up_Bind(BaseEventData eventData)
	{
		// The tolerance grows with density: 480 dpi gives ceil(3)*2 = 6 pixels per axis. A dpi of
		// 0 gives 0, so then only an exact release counts.
		int tolerance = (int)Math.Ceiling(Screen.dpi / 160f) * 2;
		if (((PointerEventData)eventData).position.x >= touchDownPosition.x - tolerance && ((PointerEventData)eventData).position.x <= touchDownPosition.x + tolerance && ((PointerEventData)eventData).position.y >= touchDownPosition.y - tolerance && ((PointerEventData)eventData).position.y <= touchDownPosition.y + tolerance)
		{
			Touch_Click(eventData);
			// hasDrag is cleared only by a release inside the tolerance, so it stays true after a
			// drag that ends elsewhere.
			hasDrag = false;
		}
		touched = false;
		beforePosition = Vector3.zero;
		touchDuration = 0f;
	}

	public virtual void Touch_Drag(BaseEventData eventData)
	{
	}

	public virtual void Touch_Drag3D(Vector3 pDelta)
	{
	}

	public virtual void Touch_Click(BaseEventData eventData)
	{
	}

	public virtual void Touch_LongTouch()
	{
	}
}
