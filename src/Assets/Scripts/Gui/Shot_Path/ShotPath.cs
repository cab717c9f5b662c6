/*
 * Lays a trail of sprite copies behind a followed Character. follow places the first sprite at the
 * character. Each physics step, once the character is more than _distanceBetweenSprites from the
 * last sprite, one more sprite is added exactly that far along the line toward it, optionally
 * rotated to face the motion. stopFollowing freezes the trail, and clearPath destroys it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShotPath : MonoBehaviour {

	[SerializeField]
	private SpriteRenderer _pathSprite;

	[SerializeField]
	private float _distanceBetweenSprites = 1;

	[SerializeField]
	private bool _rotateSprites;

	private Character _character;
	/// <summary>
	/// FixedUpdate reads the last element, so the list must hold at least one sprite whenever
	/// _character is set. follow adds that first sprite.
	/// </summary>
	private List<SpriteRenderer> _pathSprites = new List<SpriteRenderer>();

	void FixedUpdate () 
	{
		if (_character != null)
		{
			SpriteRenderer lastSprite = _pathSprites[_pathSprites.Count-1];
			Vector3 distance = _character.transform.position - lastSprite.transform.position;
			// Only one sprite is added per step. A fast character gets ahead of the trail, which
			// then catches up over later steps.
			if (distance.magnitude > _distanceBetweenSprites)
			{
				Vector3 position = lastSprite.transform.position + (distance.normalized * _distanceBetweenSprites);
				Vector3 rotation = lastSprite.transform.rotation.eulerAngles;
				if (_rotateSprites) {
					// Atan2(x, y) measures clockwise from +Y; negating it gives Unity's
					// counterclockwise z. For example, moving right, (1,0), gives -90, which turns
					// an upward sprite to face right.
					rotation.z = Mathf.Atan2(distance.x, distance.y) * Mathf.Rad2Deg;
					rotation.z = -rotation.z;
				}

				SpriteRenderer path = (SpriteRenderer) Instantiate(_pathSprite);
				path.transform.position = position;
				if (_rotateSprites) {
					path.transform.eulerAngles = rotation;
				}

				_pathSprites.Add(path);
			}
		}
	}

	public void clearPath()
	{
		foreach (SpriteRenderer renderer in _pathSprites)
		{
			Destroy(renderer.gameObject);
		}
		_pathSprites.Clear();
	}

	public void follow(Character character)
	{
		_character = character;

		SpriteRenderer path = (SpriteRenderer) Instantiate(_pathSprite, character.transform.position, new Quaternion());
		_pathSprites.Add(path);
	}

	public void stopFollowing()
	{
		_character = null;
	}
}
