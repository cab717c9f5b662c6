/*
 * A breakable body. After finishInit, each collision with a HitterAbstract lowers its durability
 * by calculateTotalHitPower. At zero or below, die adds the score through InGame, if an instance
 * exists, and destroys the object.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Obstacle : HitterAbstract {
	[SerializeField]
	private float _durability = 10f;
	[SerializeField]
	private float _hitPower = 1f;
	[SerializeField]
	private int _score = 500;

	// Takes no damage until the level has started.
	private bool _initialized = false;
	private bool _dead = false;

	public override float getHitPower() {
		return _hitPower;
	}

	public void finishInit() {
		_initialized = true;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		if (!_initialized || _dead) {
			return;
		}
		HitterAbstract other = coll.gameObject.GetComponent<HitterAbstract>();
		if (other != null) {
			_durability -= calculateTotalHitPower(other);
			if (_durability <= 0) {
				die();
			}
		}
	}

	public void die() {
		// Stops a second call from adding the score again.
		if (_dead) {
			return;
		}
		_dead = true;
		if (InGame.Instance != null) {
			InGame.Instance.addToScore(_score, transform.position, transform.rotation);
		}
		Destroy(gameObject);
	}
}
