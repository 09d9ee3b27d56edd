using UnityEngine;

/// <summary>
/// A viewpoint of the freeplay camera: where the orbit target goes, and the rotation and zoom limits and speeds
/// the OrbitCameraController takes while it is selected. Angles: x around the vertical axis, y up and down.
/// </summary>
public class CameraPoint : MonoBehaviour
{
	[Header("Rotation")]
	public Vector2 rotationRangeMin = new Vector2(-180, -10);
	public Vector2 rotationRangeMax = new Vector2(180, 80);
	public Vector2 rotationStartAngles = new Vector2(0, 20);
	public float rotationSpeedMaxDist = 200;
	public float rotationSpeedMinDist = 100;
	public float rotationSpeedYAxisScaler = 0.5f;

	[Header("Zoom")]
	public float zoomDistanceMin = 5;
	public float zoomDistanceMax = 20;
	public float zoomStartDistance = 10;
	public float zoomSpeedMinDist = 5;
	public float zoomSpeedMaxDist = 20;

	[Header("Pan")]
	public bool panEnabled;
}
