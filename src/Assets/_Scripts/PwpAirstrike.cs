using UnityEngine;

public class PwpAirstrike : MonoBehaviour {
	[SerializeField]
	private ClusterBullet _bombPrefab;
	[SerializeField]
	private int _bombs = 3;
	// Height above the target the bombs start from.
	[SerializeField]
	private float _height = 8f;
	// Horizontal distance between two bombs.
	[SerializeField]
	private float _spread = 0.5f;
	[SerializeField]
	private float _speed = 10f;

	// Drops the bombs onto the target, then goes away.
	public void Use(Vector3 target) {
		for (int i = 0; i < _bombs; i++) {
			float dx = _spread * (i - (_bombs - 1) / 2f);
			Vector3 pos = new Vector3(target.x + dx, target.y + _height, _bombPrefab.transform.position.z);
			ClusterBullet bomb = (ClusterBullet)Instantiate(_bombPrefab, pos, Quaternion.identity);
			Vector2 dir = new Vector2(target.x - pos.x, target.y - pos.y);
			bomb.rigidbody2D.velocity = dir.normalized * _speed;
		}
		Destroy(gameObject);
	}
}
