/*
 * Each late frame, moves this object toward a point distance units behind target, along
 * directionTarget's yaw plus angleOffeset and at target height plus height; smoothMode picks
 * whether yaw, height and position are eased by lerp or by smooth damp.
 */
using UnityEngine;

namespace GameKit.Base
{
public class SmoothFollow : MonoBehaviour
{
	public SmoothMode smoothMode;

	public float lerpInterpolate = .2f;
	public float smoothDampTime = .3f;
	public bool alwaysLookAtTarget;
	
	public Transform target;
	public Transform directionTarget;
	
	public float distance = 10f;
	public float height = 5f;
	public float angleOffeset = 0;

	/// <summary>
	/// These velocities persist between frames because the SmoothDamp calls update them by ref,
	/// which keeps the easing continuous.
	/// </summary>
	private float rotationVelocity;
	private float heightVelocity;
	private Vector3 velocity;

	void LateUpdate ()
	{
		if (!target || !directionTarget)
			return;

		var angle = transform.eulerAngles.y;
		var currentHeight = transform.position.y;
		
		var wantedAngle = directionTarget.eulerAngles.y + angleOffeset;
		var wantedHeight = target.position.y + height;
	
		if (smoothMode == SmoothMode.Linear) {
			angle = Mathf.LerpAngle (angle, wantedAngle, lerpInterpolate);
			currentHeight = Mathf.Lerp (currentHeight, wantedHeight, lerpInterpolate);
		} else if (smoothMode == SmoothMode.Damping) {	
			angle = Mathf.SmoothDampAngle (angle, wantedAngle, ref rotationVelocity, smoothDampTime);	
			currentHeight = Mathf.SmoothDamp (currentHeight, wantedHeight, ref heightVelocity, smoothDampTime);
		}

		var rotation = Quaternion.Euler (0, angle, 0);
		// Rotation times forward is a unit vector along the eased yaw, so subtracting it times
		// distance places the point behind target; e.g. yaw 0 with distance 10 gives target minus
		// 10 on z.
		var pos = target.position - (rotation * Vector3.forward) * distance;
		pos = new Vector3 (pos.x, currentHeight, pos.z);
		
		if (smoothMode == SmoothMode.Linear) {
			transform.position = Vector3.Lerp (transform.position, pos, lerpInterpolate);
		} else if (smoothMode == SmoothMode.Damping) {
			transform.position = Vector3.SmoothDamp (transform.position, pos, ref velocity, smoothDampTime);
		}
		
		if (alwaysLookAtTarget)
			transform.LookAt (target);
	}
}
}
