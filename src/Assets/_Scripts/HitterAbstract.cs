/*
 * Scores a collision between two hitters. If their relative speed is under 0.3 the result is zero;
 * otherwise the speed is multiplied by the sum of both hit powers.
 */
using UnityEngine;

public abstract class HitterAbstract : MonoBehaviour {
	public abstract float getHitPower();

	virtual public float calculateTotalHitPower(HitterAbstract theOther) {
		float velDiff = (rigidbody2D.velocity - theOther.rigidbody2D.velocity).magnitude;
		if (velDiff < 0.3f) {
			velDiff = 0;
		} else {
			velDiff *= getHitPower() + theOther.getHitPower();
		}
		return velDiff;
	}
}
