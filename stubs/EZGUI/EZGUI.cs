// Small working replacement for the parts of the EZ GUI Unity package that SlideMenu calls, written from its calls:
// a panel that takes pointer events and can be dragged, and eased position animations.
using System;
using UnityEngine;

public struct POINTER_INFO
{
	public enum INPUT_EVENT { PRESS, DRAG, TAP, RELEASE, RELEASE_OFF, MOVE_OFF }

	public INPUT_EVENT evt;
	// Where the pointer is, in screen pixels, and the camera it looks through.
	public Vector3 screenPosition;
	public Camera camera;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public interface IUIObject
{
	void AddInputDelegate(EZInputDelegate del);
}

/// <summary>
/// Hands each pointer event to its input delegates; while draggable it follows the pointer, inside the drag
/// boundaries (world space) when constrainDragArea is set.
/// </summary>
public class UIInteractivePanel : MonoBehaviour, IUIObject
{
	public enum STATE { NORMAL, DRAGGING }

	public bool draggable;
	public bool constrainDragArea;
	public Vector3 dragBoundaryMin, dragBoundaryMax;
	public STATE State { get; private set; }

	EZInputDelegate inputDelegates;
	Vector3 grabOffset;

	public void AddInputDelegate(EZInputDelegate del)
	{
		inputDelegates += del;
	}

	public void OnInput(POINTER_INFO ptr)
	{
		Vector3 pointer = ptr.camera.ScreenToWorldPoint(ptr.screenPosition);
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
			grabOffset = transform.position - pointer;
		else if (ptr.evt != POINTER_INFO.INPUT_EVENT.DRAG)
			State = STATE.NORMAL;
		else if (draggable)
		{
			State = STATE.DRAGGING;
			Vector3 target = pointer + grabOffset;
			if (constrainDragArea)
				target = new Vector3(Mathf.Clamp(target.x, dragBoundaryMin.x, dragBoundaryMax.x), Mathf.Clamp(target.y, dragBoundaryMin.y, dragBoundaryMax.y));
			transform.position = new Vector3(target.x, target.y, transform.position.z);
		}
		inputDelegates?.Invoke(ref ptr);
	}
}

public class EZAnimation : MonoBehaviour
{
	public enum ANIM_MODE { To }
	public enum EASING_TYPE { Linear, QuarticOut, CubicOut }

	public delegate void CompletionDelegate(EZAnimation anim);
	// Maps the share of the duration gone, 0 to 1, to the share of the way gone.
	public delegate float Interpolator(float time);

	public static Interpolator GetInterpolator(EASING_TYPE type) => type switch
	{
		EASING_TYPE.QuarticOut => time => 1 - MathF.Pow(1 - time, 4),
		EASING_TYPE.CubicOut => time => 1 - MathF.Pow(1 - time, 3),
		_ => time => time
	};
}

/// <summary>
/// Moves an object's localPosition from where it is to a destination; one at a time per object.
/// </summary>
public class AnimatePosition : EZAnimation
{
	Vector3 start, destination;
	Interpolator interpolator;
	float duration, delay, elapsed;
	CompletionDelegate endDelegate;
	bool running;

	public static AnimatePosition Do(GameObject sub, ANIM_MODE mode, Vector3 dest, Interpolator interp, float dur, float delay, CompletionDelegate startDel, CompletionDelegate del)
	{
		AnimatePosition anim = sub.GetComponent<AnimatePosition>() ?? sub.AddComponent<AnimatePosition>();
		anim.start = sub.transform.localPosition;
		anim.destination = dest;
		anim.interpolator = interp;
		anim.duration = dur;
		anim.delay = delay;
		anim.endDelegate = del;
		anim.elapsed = 0;
		anim.running = true;
		startDel?.Invoke(anim);
		return anim;
	}

	void Update()
	{
		if (!running)
			return;
		elapsed += Time.deltaTime;
		if (elapsed < delay)
			return;
		float time = duration > 0 ? Mathf.Clamp01((elapsed - delay) / duration) : 1;
		transform.localPosition = start + (destination - start) * interpolator(time);
		if (time < 1)
			return;
		running = false;
		endDelegate?.Invoke(this);
	}
}
