/*
 * Moves a Character through the slingshot in four stages. chargeCharacter tweens the character to
 * _characterPlace. A touch beginning on the slingshot collider starts a drag, and touch moves
 * record the target. FixedUpdate then places the character there, subject to elasticity, a maximum
 * pull radius, a forward limit and no overlap with the base. Releasing applies a force
 * proportional to the offset from the drag start, and when the character crosses back past that
 * start x, the throw is handed to InGame. Only touches are read.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))] 
public class Slingshot : MonoBehaviour
{
    private Camera theCam;

	/// <summary>
	/// chargeCharacter sets Charging, but OnPointerDown tests the Character's own state, so a drag
	/// can start while the charging tween is still running.
	/// </summary>
	private State _state;
	/// <summary>
	/// The character's world position when the drag began. It is the centre of the pull radius, the
	/// force reference and the finish line for the throw.
	/// </summary>
	private Vector2 _firstPosition;
	private Vector2 _lastPosition;
	/// <summary>
	/// Update sets this flag on touch moves and FixedUpdate clears it, so the character is
	/// repositioned at most once per physics step, using the latest touch.
	/// </summary>
	private bool _updatePosition;
	private Character _character;
    public Character _Character
    {
		get { return _character;}
		set { _character = value; }
    }

	[SerializeField]
	private Transform _characterPlace;

	[SerializeField]
	private float _streght = 200;
	public float Strenght
	{
		get { return _streght; }
		set { _streght = value; }
	}

	[SerializeField]
	private float _maxDistance = 1, _elasticity = 1;
    
	[SerializeField]
	private AudioClip _dragSound;
    
    void Start ()
    {
        _state = State.Waiting;
        theCam = GameObject.FindGameObjectWithTag("MainCamera").camera;
    }
    
    void Update()
    {
		foreach (Touch touch in Input.touches) {
			if (touch.phase == TouchPhase.Began) {
				OnPointerDown (touch.position);
			}
			if (touch.phase == TouchPhase.Ended) {
				OnPointerUp (touch.position);
			}
			if (touch.phase == TouchPhase.Moved) {
				OnPointerMove (touch.position);
			}
		}

		if (_state == State.Throwing) {
			// The throw is finished once the character passes back through the drag-start x,
			// moving rightward.
			if (_character.transform.position.x >= _firstPosition.x) {
				finishCharacterThrowing ();
			}
		}
    }

	void FixedUpdate ()
	{
		if (_updatePosition && _character != null && _state == State.Dragging) {
            // The ray's origin, reduced to x and y, serves as the touch's world position.
            Ray theRay = theCam.ScreenPointToRay (_lastPosition);
            Vector2 newPosition = theRay.origin;
            Vector2 distance = newPosition - _firstPosition;
            float mag = distance.magnitude;
            // extra equals mag*(1-_elasticity), so the character sits mag*_elasticity from the
            // start. For example, a finger 2 units away with elasticity 0.5 leaves the character 1
            // unit away.
            float extra = mag - mag*_elasticity;
            newPosition = newPosition - distance.normalized*extra;
            distance = newPosition - _firstPosition;
            if (distance.magnitude > _maxDistance) {
                newPosition = ClosestPoint(newPosition);
            }

			// Forward limit: the character cannot be pushed more than 0.25 units right of its rest
			// place.
			if(newPosition.x > _characterPlace.position.x + .25f)
				newPosition.x = _characterPlace.position.x + .25f;

            CircleCollider2D cc = (CircleCollider2D)_character.collider2D;
            Vector2 nextPosition = Vector2.zero;
            nextPosition.Set(newPosition.x + cc.center.x, newPosition.y + cc.center.y);
            GameObject sling = GameObject.Find("SlingshotBase").gameObject;
            // Tests the collider's circle at the target, with the collider centre offset added,
            // against only the layer of the object named SlingshotBase.
            Collider2D overlap = Physics2D.OverlapCircle(nextPosition, cc.radius, 1 << sling.layer);
            if (overlap != null) {
                bool found = false;
                // Steps up 0.01 units at a time until the circle clears the base, so the character
                // rides over it. The loop relies on free space existing above the base.
                do
                {
                    nextPosition.y += .01f;
                    overlap = Physics2D.OverlapCircle(nextPosition, cc.radius, 1 << sling.layer);
                    if (overlap == null)
                        found = true;
                } while (found == false);
                newPosition = nextPosition;
            }

            _character.transform.position = newPosition;
            Vector2 direction = Vector2.zero;
            direction.Set(_characterPlace.position.x - newPosition.x, _characterPlace.position.y - newPosition.y);
            Vector3 rotation = _character.transform.rotation.eulerAngles;
            // Points the character toward the rest place, which is the launch direction.
            rotation.z = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            _character.transform.eulerAngles = rotation;
            rotation = _character.transform.rotation.eulerAngles;
            // Angles that face left are mirrored left to right. For example, 120 becomes 420, read
            // as 60, and 240 becomes 300.
            if (rotation.z < 270 && rotation.z > 90)
            {
                rotation.z = 270 + (270 - rotation.z);
                _character.transform.eulerAngles = rotation;
            }
            _updatePosition = false;
		}
	}

    private Vector2 ClosestPoint(Vector2 point) 
	{
        // For example, a start of (0,0), a limit of 1 and the point (3,4) give (0.6,0.8).
        Vector2 direction = (point - _firstPosition).normalized;
        Vector2 fixedPoint = _firstPosition;
        fixedPoint += direction * _maxDistance;
        return fixedPoint;
    }

	public void chargeCharacter(Character character)
	{
		_state = State.Charging;
		_Character = character;
		_character.chargingSlingshot ();

		// iTween calls waitInSlingshot on the moved GameObject when the half-second move ends.
		iTween.MoveTo (character.gameObject, iTween.Hash ("position", _characterPlace.position, "time", 0.5f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "waitInSlingshot"));
	}

	private void throwCharacter(float px, float py)
	{
        _state = State.Throwing;
        _character.throwingFromSlingshot();
        // The force is the pull offset times _streght times mass, which makes the launch speed
        // independent of mass. A 1-unit pull to the left with strength 200 pushes right with
        // 200×mass.
        _character.rigidbody2D.AddForce(getVelocity( px, py ) * _streght * _character.rigidbody2D.mass);
	}

	private void finishCharacterThrowing()
	{
        _state = State.Waiting;
        _character.flyFromSlingshot();
        InGame.Instance.characterThrowed(_character);
		// Touches are ignored until chargeCharacter supplies the next character.
		_character = null;
	}


    private void OnPointerDown( Vector2 point )
    {

		if (_character != null && ( _character._State == Character.STATE_CHARGINGSLINGSHOT || _character._State == Character.STATE_WAITINGSLINGSHOT ))
		{
            Vector3 mp = Camera.main.ScreenToWorldPoint(point);
            // Only colliders on this object's layer are hit, and the hit must also be tagged
            // Slingshot.
            Collider2D col = Physics2D.OverlapPoint(new Vector2(mp.x,mp.y), 1 << this.gameObject.layer);
			if (col != null && col.CompareTag("Slingshot"))
			{
				_state = State.Dragging;
				_firstPosition = _character.transform.position;
				_character.draggingSlingshot();
				InGame.Instance.draggingSlingshot();

				if (_dragSound != null && audio != null) {
					audio.clip = _dragSound;
					audio.Play ();
				}
			}
		}
    }

    private void OnPointerMove( Vector2 point )
    {
		if ( _character != null && _state == State.Dragging )
		{
            // An unchanged position is skipped, so FixedUpdate does not redo the same placement.
            if (point != _lastPosition)
            {
                _lastPosition = point;
                _updatePosition = true;
            }
            else
            {
                return;
            }
        }
    }

    private void OnPointerUp( Vector2 point )
    {
		if ( _character != null && _state == State.Dragging )
		{
            Vector3 newRotation = _character.transform.rotation.eulerAngles;
            newRotation.z = 0;
            _character.transform.eulerAngles = newRotation;
			// The force is based on the character's constrained position from the last
			// FixedUpdate, not on the raw touch point.
			throwCharacter(_character.transform.position.x, _character.transform.position.y);
		}
    }

    private Vector2 getVelocity (float px, float py)
	{
		return new Vector2(_firstPosition.x - px, _firstPosition.y - py);
    }

	private enum State
	{
        Waiting,
		Charging,
		Dragging,
		Throwing
    }
}
