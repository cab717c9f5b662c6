/*
 * Each physics step sets a uniform scale of distance/8, clamped between 0.7 and 1. The distance is
 * the difference between the object's and the camera's distances from the world origin, not the
 * gap between them.
 */
using UnityEngine;

public class ObjectScaler : MonoBehaviour 
{
    public Vector3 INIT_POSITION;
    static Vector3 MAX_SCALE = new Vector3(1f, 1f, 1f);
    static Vector3 MIN_SCALE = new Vector3(0.7f, 0.7f, 0.7f);

    void Start()
    {
        INIT_POSITION = (transform.position) * -1;
    }

	void FixedUpdate () 
	{
		float distance = (transform.position).magnitude - Camera.main.transform.position.magnitude;

		if (distance < 0)
        {
			distance *= -1f;
		}

		Vector3 newScale = new Vector3 (distance/8f, distance/8f, distance/8f);
		// All three components are equal, so comparing magnitudes compares the per-axis value. For
		// example, distance 4 gives 0.5, raised to 0.7; distance 10 gives 1.25, lowered to 1.
		if (newScale.magnitude > MAX_SCALE.magnitude) {
			newScale = MAX_SCALE;		
		}
		if (newScale.magnitude < MIN_SCALE.magnitude)
        {
			newScale = MIN_SCALE;		
		}

		transform.localScale =  newScale;
	}
}
