/*
 * Sizes this object once, at start, to cover the UI camera's orthographic view plus bleed, either
 * as transform scale or as RectTransform size.
 */
using UnityEngine;

public class ObjectToScreenSizeModifier : MonoBehaviour {

	public Camera uiCamera;
	public Vector2 bleed;
	
	public ObjectToResize objectToResize;
	
	public enum ObjectToResize
	{
		transform,
		rectTransform
	}
	
	// Use this for initialization
	void Start ()
	{
		float resizeY = Mathf.RoundToInt(uiCamera.orthographicSize * 2+bleed.y);
		// Width follows the screen aspect: with height 10 on 1920x1080 and no bleed, 10*1920/1080
		// ≈ 17.8, which rounds to 18.
		float resizeX = Mathf.RoundToInt(resizeY * Screen.width / Screen.height+bleed.x);
		
		if(objectToResize == ObjectToResize.transform)
		{
			this.transform.localScale = new Vector3(resizeX, resizeY, 0.1f);
		}
		else if(objectToResize == ObjectToResize.rectTransform)
		{
			this.GetComponent<RectTransform>().sizeDelta = new Vector2(resizeX, resizeY);
		}
	}
}
