using UnityEngine;

/// <summary>
/// Orbits the camera around target: a left drag or one finger turns it, the wheel or a pinch zooms, a right drag pans
/// where panEnabled. The camera eases toward the wanted pose; limits and speeds come from the selected CameraPoint.
/// </summary>
public class OrbitCameraController : MonoBehaviour
{
	public Transform target;
	public bool panEnabled;
	public float rotationSpeedMinDist;
	public float rotationSpeedMaxDist;
	public float motionDampening = 5f;

	private Vector2 rotationRangeMin;
	private Vector2 rotationRangeMax;
	private Vector2 rotationStartAngles;
	private float rotationSpeedYAxisScaler;
	private float zoomDistanceMin;
	private float zoomDistanceMax;
	private float zoomStartDistance;
	private float zoomSpeedMinDist;
	private float zoomSpeedMaxDist;

	// Current and wanted pose: angles, distance from the target, pan.
	private Vector2 angles, desiredAngles;
	private float distance, desiredDistance;
	private Vector3 pan, desiredPan;

	public void SetRotationSettings(Vector2 rangeMin, Vector2 rangeMax, Vector2 startAngles, float speedMaxDist, float speedMinDist, float yAxisScaler)
	{
		rotationRangeMin = rangeMin;
		rotationRangeMax = rangeMax;
		rotationStartAngles = startAngles;
		rotationSpeedMaxDist = speedMaxDist;
		rotationSpeedMinDist = speedMinDist;
		rotationSpeedYAxisScaler = yAxisScaler;
	}

	public void SetZoomSettings(float distanceMin, float distanceMax, float startDistance, float speedMinDist, float speedMaxDist)
	{
		zoomDistanceMin = distanceMin;
		zoomDistanceMax = distanceMax;
		zoomStartDistance = startDistance;
		zoomSpeedMinDist = speedMinDist;
		zoomSpeedMaxDist = speedMaxDist;
	}

	// The camera eases back to the start pose.
	public void Reset()
	{
		desiredAngles = rotationStartAngles;
		desiredDistance = zoomStartDistance;
		desiredPan = Vector3.zero;
	}

	public void InstantReset()
	{
		Reset();
		angles = desiredAngles;
		distance = desiredDistance;
		pan = desiredPan;
	}

	public bool CameraHasMoved()
	{
		return desiredAngles != rotationStartAngles || desiredDistance != zoomStartDistance || desiredPan != Vector3.zero;
	}

	void LateUpdate()
	{
		// Speeds go from their value at the nearest zoom to the one at the farthest.
		float farness = Mathf.InverseLerp(zoomDistanceMin, zoomDistanceMax, distance);
		float rotationSpeed = Mathf.Lerp(rotationSpeedMinDist, rotationSpeedMaxDist, farness);
		float zoomSpeed = Mathf.Lerp(zoomSpeedMinDist, zoomSpeedMaxDist, farness);
		Vector2 turn = Vector2.zero;

		if (Input.touchCount == 1)
		{
			turn = Input.GetTouch(0).deltaPosition * 0.003f;
		}
		else if (Input.touchCount == 2)
		{
			Touch first = Input.GetTouch(0), second = Input.GetTouch(1);
			float spreadBefore = Vector2.Distance(first.position - first.deltaPosition, second.position - second.deltaPosition);
			desiredDistance -= (Vector2.Distance(first.position, second.position) - spreadBefore) * zoomSpeed * 0.01f;
		}
		else
		{
			Vector2 mouse = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
			if (Input.GetMouseButton(0))
				turn = mouse * 0.02f;
			if (Input.GetMouseButton(1) && panEnabled)
				desiredPan -= transform.rotation * (Vector3)mouse * (distance * 0.02f);
			desiredDistance -= Input.GetAxis("Mouse ScrollWheel") * zoomSpeed;
		}

		desiredAngles = new Vector2(
			Mathf.Clamp(desiredAngles.x + turn.x * rotationSpeed, rotationRangeMin.x, rotationRangeMax.x),
			Mathf.Clamp(desiredAngles.y - turn.y * rotationSpeed * rotationSpeedYAxisScaler, rotationRangeMin.y, rotationRangeMax.y));
		desiredDistance = Mathf.Clamp(desiredDistance, zoomDistanceMin, zoomDistanceMax);

		float step = motionDampening * Time.deltaTime;
		angles = Vector2.Lerp(angles, desiredAngles, step);
		distance = Mathf.Lerp(distance, desiredDistance, step);
		pan = Vector3.Lerp(pan, desiredPan, step);

		transform.rotation = Quaternion.Euler(angles.y, angles.x, 0);
		transform.position = target.position + transform.rotation * new Vector3(0, 0, -distance) + pan;
	}
}
