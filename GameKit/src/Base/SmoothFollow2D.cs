/*
 * Each late frame, eases this object toward target's x minus distance by lerp or smooth damp,
 * keeping its own z and, while holdHeight is set, its own y.
 */
using UnityEngine;

namespace GameKit.Base
{
public class SmoothFollow2D : MonoBehaviour {
	
	public SmoothMode2D smoothMode;

	public Transform target;

	public bool holdHeight = true;
	public float height = 0f;
	public float distance = 0f;

	public float lerpInterpolate = .2f;
	public float smoothDampTime = .3f;
	
	private float heightVelocity;
	private Vector3 velocity;

    void LateUpdate()
    {
        if (!target)
            return;

		var currentHeight = transform.position.y;
		// With holdHeight false, the y goal is target y plus height, and it is eased on its own
		// before the full position ease.
		if(!holdHeight)
		{
			var wantedHeight = target.position.y + height;
			if (smoothMode == SmoothMode2D.Linear) {
				currentHeight = Mathf.Lerp (currentHeight, wantedHeight, lerpInterpolate);
			} else if (smoothMode == SmoothMode2D.Damping) {	
				currentHeight = Mathf.SmoothDamp (currentHeight, wantedHeight, ref heightVelocity, smoothDampTime);
			}
		}

		// z is read from this object, so its depth is never changed.
		Vector3 targetPos = new Vector3 (target.position.x - distance, currentHeight, transform.position.z);
		
		if (smoothMode == SmoothMode2D.Linear) {
			transform.position = Vector3.Lerp (transform.position, targetPos, lerpInterpolate);
		} else if (smoothMode == SmoothMode2D.Damping) {
			transform.position = Vector3.SmoothDamp (transform.position, targetPos, ref velocity, smoothDampTime);
		}
	}
}
}
