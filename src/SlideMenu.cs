/*
 * Slides a panel in from one screen edge, opened or closed by a tap or by dragging and releasing
 * it. Start places the closed position at the chosen edge, hands the drag limits to the
 * UIInteractivePanel and registers InputDelegate. Update enables dragging only once the pointer
 * has moved past dragThreshold. On release after a drag, ResetDragging snaps the panel open or
 * closed by how far it travelled, and the animation callbacks set menuOpen and clear
 * animationInProgress. Each LateUpdate, AdjustViewport fits the listed cameras' viewports to the
 * screen area the panel leaves uncovered.
 */
using UnityEngine;

[RequireComponent(typeof(UIInteractivePanel))]
public class SlideMenu : MonoBehaviour
{
	// MENU TYPE ENUM
	public enum MENU_TYPE {Top, Bottom, Left, Right};
	
	// GENERIC SLIDE MENU VARIABLES
	public float slideDistance = 98f;
	public Camera uiCamera;
	public Camera[] viewportAdjustCameras;
	public MENU_TYPE menuType;
	public bool menuOpen;
	public Vector2 menuPositionOffset;
	public EZAnimation.EASING_TYPE openSlideType;
	public EZAnimation.EASING_TYPE closeSlideType;
	public float slideDelay;
	public float viewportDistanceOffset;
	public Texture2D textureMenuOpen, textureMenuClosed;
	public int correction;
	
	private bool isBeingDragged;
	private Vector3 menuPositionClosedLocal;
	private Vector3 menuPositionOpenLocal;
	/// <summary>
	/// Set while an open, close or bounce animation runs. ToggleMenu and ResetDragging do nothing
	/// while it is true, and only the animation callbacks clear it.
	/// </summary>
	private bool animationInProgress;
	/// <summary>
	/// Closed position, in the parent's local space once Start has run. Both the open position and
	/// the drag distance are measured from it.
	/// </summary>
	private Vector3 originalPosition; 
	private Vector3 dragBoundaryMinWorld;
	private Vector3 dragBoundaryMaxWorld;
	
	// DRAG VARIABLES
	public float dragThresholdToClose = 0.5f;
	public float dragThresholdToOpen = 0.5f;
	public float slideTime = 1f;
	
	
	// INPUT VARIABLES
	public float dragThreshold = 50f;
	private bool dragEnabled;
	private bool inputDown;
	private Vector3 dragStartPosition;
	
	
	// OTHER VARIABLES
	private bool isMultiTouchDragging;
	
	
	// VIEWPORT ADJUST VARIABLES
	private Vector2 originalPositionScreen;
	private float currentViewportFraction;
	private float oldViewportFraction;
	
	
	
// INPUT DELEGATE	
private void InputDelegate(ref POINTER_INFO ptr)
	{
		// USER INPUT UP
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE || ptr.evt == POINTER_INFO.INPUT_EVENT.RELEASE_OFF||ptr.evt == 
			POINTER_INFO.INPUT_EVENT.MOVE_OFF || ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			// DRAG FUNCTIONALITY OR TOGGLE OPEN/CLOSE
			if(isBeingDragged)
			{
				// Releasing after a drag snaps the panel open or closed instead of toggling it.
				ResetDragging();
			}
			else if(ptr.evt != POINTER_INFO.INPUT_EVENT.MOVE_OFF && inputDown)
			{
				// Needs an earlier PRESS on this control, so a stray release does not toggle.
				// MOVE_OFF without a drag only ends the input.
				ToggleMenu(); // ON INPUT UP, TOGGLE MENU OPEN OR CLOSED
			}
			
			// RESET INPUT VARIABLES
			dragEnabled = false;
			inputDown = false;
		}	
		
		// USER INPUT DOWN
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS)
		{
			// Update measures pointer movement from this press position to decide when a drag
			// begins.
			dragStartPosition = Input.mousePosition;
			inputDown = true;
		}
	}


   void Awake ()
   {
   }
	
	private float ScreenScaleFloat(float size)
	{
		return size*Mathf.Min((float)Screen.height/768, (float)Screen.width/1024);
	}
	
	// Use this for initialization
	void Start ()
	{
		((IUIObject)GetComponent(typeof(IUIObject))).AddInputDelegate( InputDelegate );
		
		switch(menuType)
		{
		 case MENU_TYPE.Left:
			 // The left screen edge at mid height, shifted by the offset and by correction,
			 // keeping the panel's own y and z. Drag limits span slideDistance rightward in world
			 // space before the point is converted to the parent's local space.
			 originalPosition = uiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height*0.5f, uiCamera.nearClipPlane));
			 originalPosition = new Vector3(originalPosition.x + menuPositionOffset.x - correction, transform.position.y + menuPositionOffset.y, transform.position.z);
			 dragBoundaryMinWorld = originalPosition;
			 dragBoundaryMaxWorld = originalPosition + (Vector3.right * slideDistance);
			 if(transform.parent!=null)
			 originalPosition = transform.parent.transform.InverseTransformPoint(originalPosition);
		 	menuPositionClosedLocal = originalPosition;
   		 	menuPositionOpenLocal = originalPosition + (Vector3.right * slideDistance);
			break;
			
		 case MENU_TYPE.Right:
			 originalPosition = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height*0.5f, uiCamera.nearClipPlane));
			 originalPosition = new Vector3(originalPosition.x + menuPositionOffset.x , transform.position.y + menuPositionOffset.y, transform.position.z);
			 dragBoundaryMinWorld = originalPosition - (Vector3.right * slideDistance);
			 dragBoundaryMaxWorld = originalPosition;
			 if(transform.parent!=null)
			 originalPosition = transform.parent.transform.InverseTransformPoint(originalPosition);
		 	menuPositionClosedLocal = originalPosition;
   		 	menuPositionOpenLocal = originalPosition + (Vector3.left * slideDistance);
			break;
			
		 // Offset y is subtracted, so a positive offset moves the closed position down from the
		 // top edge. The panel opens by sliding down.
		 case MENU_TYPE.Top:
			 originalPosition = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, Screen.height, uiCamera.nearClipPlane));
			 originalPosition = new Vector3(transform.position.x + menuPositionOffset.x, originalPosition.y - menuPositionOffset.y, transform.position.z);
			 dragBoundaryMinWorld = originalPosition + (Vector3.down * slideDistance);
			 dragBoundaryMaxWorld = originalPosition;
			 if(transform.parent!=null)
			 originalPosition = transform.parent.transform.InverseTransformPoint(originalPosition);
		 	menuPositionClosedLocal = originalPosition;
   		 	menuPositionOpenLocal = originalPosition + (Vector3.down * slideDistance);
			break;
			
		 case MENU_TYPE.Bottom:
			 originalPosition = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, 0, uiCamera.nearClipPlane));
			 originalPosition = new Vector3(transform.position.x + menuPositionOffset.x, originalPosition.y + menuPositionOffset.y, transform.position.z);
			 dragBoundaryMaxWorld = originalPosition + (Vector3.up * slideDistance);
			 dragBoundaryMinWorld = originalPosition;
			 if(transform.parent!=null)
			 originalPosition = transform.parent.transform.InverseTransformPoint(originalPosition);
		 	menuPositionClosedLocal = originalPosition;
   		 	menuPositionOpenLocal = originalPosition + (Vector3.up * slideDistance);
			break;
		}
		
		transform.localPosition = originalPosition;
		
		// The drag constraint keeps a drag between the closed and open positions, in world
		// coordinates.
		GetComponent<UIInteractivePanel>().dragBoundaryMin = dragBoundaryMinWorld;
		GetComponent<UIInteractivePanel>().dragBoundaryMax = dragBoundaryMaxWorld;
		GetComponent<UIInteractivePanel>().draggable = true;
		GetComponent<UIInteractivePanel>().constrainDragArea = true;
		// If menuOpen is set in the inspector, the panel starts open without animating.
		transform.localPosition = (menuOpen) ? menuPositionOpenLocal : menuPositionClosedLocal;
		
		// VIEWPORT SIZING
		originalPositionScreen = uiCamera.WorldToScreenPoint(originalPosition);
		// Run once here so the cameras match the starting position before the first frame.
		CheckDragState();
		AdjustViewport();
	}
	
	// Update is called once per frame
	void Update ()
	{	
		Vector3 currentPosition = Input.mousePosition;
		// CHECK FOR START OF DRAG
		if(!dragEnabled && inputDown)
		{
			// Dragging turns on once the pointer is more than dragThreshold pixels from the press,
			// for example 60 px against the default 50. It stays on until the input ends.
			dragEnabled = (Vector3.Distance(dragStartPosition, currentPosition) > dragThreshold);
		}
		
		// Written every frame, so the panel is draggable only after the threshold is crossed, and
		// small taps do not move it.
		GetComponent<UIInteractivePanel>().draggable = dragEnabled;
			
		CheckDragState();
	}
	
	void LateUpdate()
	{
		AdjustViewport();
	}
	
	public void AdjustViewport()
	{
		// Pixels the panel has moved from closed become the screen fraction (of the height for Top
		// and Bottom) left to the cameras: 1024 wide, 256 out, no offset gives 0.75.
		float distance = Vector3.Distance((Vector2)uiCamera.WorldToScreenPoint(transform.localPosition), originalPositionScreen);	
		float screenSide = (menuType == MENU_TYPE.Top || menuType == MENU_TYPE.Bottom) ? Screen.height : Screen.width;
		currentViewportFraction = (screenSide-distance+viewportDistanceOffset)/screenSide;
		if(currentViewportFraction!=oldViewportFraction)
		{
			Rect screenSize = new Rect(0, 0, 1, 1);
			switch(menuType)
			{
			 case MENU_TYPE.Left:
				// The panel covers the left strip, so the viewport starts at 1 - fraction: a
				// fraction of 0.75 gives x 0.25 and width 0.75.
				screenSize = new Rect(1-currentViewportFraction, 0, currentViewportFraction, 1);
				break;
				
			 case MENU_TYPE.Right:
				screenSize = new Rect(0, 0, currentViewportFraction, 1);
				break;
				
			 case MENU_TYPE.Top:
				screenSize = new Rect(0, 0, 1, currentViewportFraction);
				break;
				
			 case MENU_TYPE.Bottom:
				screenSize = new Rect(0, 1-currentViewportFraction, 1, currentViewportFraction);
				break;
			}
			
			foreach(Camera anyCamera in viewportAdjustCameras)
			{
				anyCamera.rect = screenSize;
			}
		}
			
		oldViewportFraction = currentViewportFraction;
	}
		
	// CONTROLLER DRAG START/STOP
	public bool CheckDragState()
	{
		// True while the panel reports DRAGGING or a multi-touch drag is flagged. On Android,
		// having no touches forces it false, so lifting the finger ends the drag.
		isBeingDragged = GetComponent<UIInteractivePanel>().State == UIInteractivePanel.STATE.DRAGGING || isMultiTouchDragging;
		// CHECK IF TOUCH HAS END
		if(Application.platform == RuntimePlatform.Android && Input.touchCount==0)
			isBeingDragged = false;
		
		return isBeingDragged;
	}
	
	// MENU OPEN/CLOSE
	public void ToggleMenu()
	{
		// Ignored mid-animation, so repeated taps cannot start a second slide.
		if(animationInProgress)
			return;
		
		if(menuOpen)
			CloseMenu();
		else
			OpenMenu();
	}
	
	public void OpenMenu()
	{ 
		if(textureMenuOpen)
			GetComponent<Renderer>().material.SetTexture("_MainTex", textureMenuOpen);
		
		animationInProgress = true;
		// SetMenuOpen runs when the tween ends, so menuOpen changes only after the slide
		// completes.
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, menuPositionOpenLocal, EZAnimation.GetInterpolator(openSlideType), slideTime, slideDelay, null, SetMenuOpen);
	}
	
   public void CloseMenu()
	{
		if(textureMenuClosed)
			GetComponent<Renderer>().material.SetTexture("_MainTex", textureMenuClosed);
		
		animationInProgress = true;
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, menuPositionClosedLocal, EZAnimation.GetInterpolator(closeSlideType), slideTime, slideDelay, null, SetMenuClose);
	}
	
	void SetMenuOpen(EZAnimation anim)
	{
		menuOpen = true;
		animationInProgress = false;
	}
	
	void SetMenuClose(EZAnimation anim)
	{
		menuOpen = false;
		animationInProgress = false;
	}
	
	public void ResetDragging()
	{
		if(isBeingDragged && !animationInProgress)
		{
			// Fraction of slideDistance travelled from closed. With both thresholds at 0.5, a
			// value of 0.3 closes the menu and 0.7 opens it. Exactly 0.5 reaches ToggleMenu, which
			// flips the current state.
			float distanceMovedScale = Vector3.Distance(transform.localPosition, originalPosition)/slideDistance;
			if(distanceMovedScale < dragThresholdToOpen)
				CloseMenu();
			else if (distanceMovedScale > 1-dragThresholdToClose)
				OpenMenu();
			else
				ToggleMenu();
		}
	}
	
	public void EnableMultiTouchDragging()
	{
		isMultiTouchDragging = true;
	}
	
	/// <summary>
	/// ResetDragging acts only if isBeingDragged is still set from the last CheckDragState.
	/// </summary>
	public void DisableMultiTouchDragging()
	{
		isMultiTouchDragging = false;
		ResetDragging();
	}
	
	// ANIMATE BOUNCE IN FOR POP UP
	public void AnimateBounce()
	{
		// Starts 800 units left of the closed position and slides to 500 left in half a second.
		// AnimateBounceBack then settles it at the closed position in 0.8 s.
		animationInProgress = true;
		Vector3 menuPositionReset = menuPositionClosedLocal;
		menuPositionReset.x -= 800;
		Vector3 menuPositionFirstBounce = menuPositionReset;
		menuPositionFirstBounce.x += 300;	
		transform.localPosition = menuPositionReset;
		
		// ANIMATE MENU SLIDE TO CENTER FIRST BOUNCE
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, menuPositionFirstBounce, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.QuarticOut), 0.5f, slideDelay, null, AnimateBounceBack);
	}
	
	void AnimateBounceBack(EZAnimation anim)
	{
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, menuPositionClosedLocal, EZAnimation.GetInterpolator(EZAnimation.EASING_TYPE.CubicOut), 0.8f, slideDelay, null, IntroAnimationFinished);
	}
	
	void IntroAnimationFinished(EZAnimation anim)
	{
		menuOpen = false;
		animationInProgress = false;
	}
}
