/*
 * Snaps this object once, at start, to a screen edge or centre line on each axis as seen by the UI
 * camera. It then adds an offset and truncates the result to whole units. Because the class runs
 * in edit mode, the snap also applies in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIElementDocker : MonoBehaviour {
	
	private Vector3 originalPosition, elementStartPosition, modifierVector;
	public Camera uiCamera;
	
	public Vector2 elementPositionOffset;
	
	public DOCK_POSITION_V dockVertical;
	public DOCK_POSITION_H dockHorizontal;
	
	public enum DOCK_POSITION_V {None, Top, Bottom, Middle};
	public enum DOCK_POSITION_H {None, Left, Right, Middle};
	
	// Use this for initialization
	void Start () 
	{
		
		// Axes set to None keep the object's current world coordinate.
		originalPosition = transform.position;
		switch(dockHorizontal)
		{
		 case DOCK_POSITION_H.Left:
			// Only x is taken from the converted screen point; y and z come from the current
			// position.
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, 0, uiCamera.nearClipPlane));
			originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
			break;
			
		 case DOCK_POSITION_H.Right:
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
			originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
			break;
			
		 case DOCK_POSITION_H.Middle:
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(Screen.width*0.5f, 0, 0));
			originalPosition = new Vector3(modifierVector.x, originalPosition.y, originalPosition.z);
			break;
		}
		
		switch(dockVertical)
		{
		 case DOCK_POSITION_V.Top:
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height, uiCamera.nearClipPlane));
			originalPosition = new Vector3(originalPosition.x, modifierVector.y, originalPosition.z);
			break;
			
		 case DOCK_POSITION_V.Bottom:
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, 0, uiCamera.nearClipPlane));
			originalPosition = new Vector3(originalPosition.x, modifierVector.y, originalPosition.z);
			break;
			
		 case DOCK_POSITION_V.Middle:
			modifierVector = uiCamera.ScreenToWorldPoint(new Vector3(0, Screen.height*0.5f, uiCamera.nearClipPlane));
			originalPosition = new Vector3(originalPosition.x, modifierVector.y, originalPosition.z);
			break;
		}
		
		// The int casts drop the fraction toward zero, so 3.7 becomes 3 and -3.7 becomes -3 when
		// the offset is zero. Z is reset to the transform's own z.
		originalPosition = new Vector3((int)(originalPosition.x+elementPositionOffset.x), (int)(originalPosition.y+elementPositionOffset.y), transform.position.z);
		
		transform.position = originalPosition;
	}
}
