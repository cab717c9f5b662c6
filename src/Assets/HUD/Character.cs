/*
 * Runs one slingshot-launched character through integer states, with each step setting the state
 * that the next frame's dispatch reads. Awake leaves it initializing with its collider off, and
 * finishInit moves it to waiting. The slingshot steps are chargingSlingshot, waitInSlingshot,
 * draggingSlingshot, throwingFromSlingshot and flyFromSlingshot. Each frame Update_Inherit
 * dispatches on _state: while dragging it keeps the spawned CharacterArms posed, while flying it
 * sets the Bomb trigger once the body descends, and while hitting it calls die once the body has
 * nearly stopped. hurt and die report to InGame.Instance, and eliminate spawns an effect and
 * destroys the object.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(AudioSource))]

//*************************************************************************
//*
//* Character class
//*
//*************************************************************************
public class Character : HitterAbstract
{
	//=====================================================================
	// Constants
	//=====================================================================
	public const int STATE_INITIALIZING = 0;
	/// <summary>
	/// Update_Inherit has a per-frame handler for states 1, 3, 4, 5, 6 and 7, while 0, 2 and 8 get
	/// no per-frame work here.
	/// </summary>
	public const int STATE_WAITING = 1;						// Player
	public const int STATE_CHARGINGSLINGSHOT = 2;
	public const int STATE_WAITINGSLINGSHOT = 3;			// Player
	public const int STATE_DRAGGINGSLINGSHOT = 4;			// Player
	public const int STATE_FLYING = 5;						// Player
	public const int STATE_HITTING = 6;						// Player
	public const int STATE_DYING = 7;						// Player
	public const int STATE_ELIMINATED = 8;

	//
	// ??de???i?????????I?u?W?F?N?g????
	//
	[SerializeField] protected AudioClip _sndThrowingFromSlingshot;	// Slingshot?????????
	[SerializeField] protected AudioClip _sndFlying;				// ?????????
	[SerializeField] protected AudioClip _sndHit;					// ??????
	[SerializeField] protected AudioClip _sndDead;					// ?????

	[SerializeField] protected CharacterArms _prefabArms;			// ????prefab
	protected CharacterArms _arms;									// ????

	//
	// ?p?????U?j
	//
	[SerializeField] float _hitPower = 4f;							// ??????
	[SerializeField] protected float _durability;					// ?????
	protected int _state;											// ????

	[SerializeField] private int _rewardOnSurvive = 10000;			// ???????????V?_??Am????

	/// <summary>
	/// Zero or less turns the idle loop off in Start_Inherit, and a positive count is the highest
	/// value Idle may write to the Animator's Idle parameter.
	/// </summary>
	[SerializeField] protected int _idleAnimCount;					// idle????
	/// <summary>
	/// Together with _idleAnimMax this bounds, in seconds, the random delay Random.Range picks
	/// before each Idle call.
	/// </summary>
	[SerializeField] protected float _idleAnimMin;					// idle?A?j???Ԋu??????
	[SerializeField] protected float _idleAnimMax;					// idle?A?j???Ԋu??????
	/// <summary>
	/// Entry idleType-1 plays with idle animation idleType, so an array shorter than _idleAnimCount
	/// leaves the higher idle types silent.
	/// </summary>
	[SerializeField] protected AudioClip[] _idleSounds;			// Idle?A?j??̌???

	[SerializeField] protected GameObject _eliminateEffectPRFB;		// ??̍?????????p?[?e?B?N????prefab

	//
	// ?Q??
	//
	protected Animator _animator;									// ?d??́A???o?A?j???[?^
	//=====================================================================

	//=====================================================================
	// ???O????
	//=====================================================================
	public int _State { get { return _state; } set { SetState(value); } }

	/// <summary>
	/// Returns the serialized _hitPower, which defaults to 4.
	/// </summary>
	public override float getHitPower() { return _hitPower; }
	public int _RewardOnSurvive { get { return _rewardOnSurvive; } set { _rewardOnSurvive = value; } }

	public Animator Animator { get { return _animator; } }
	//=====================================================================


	//=====================================================================
	// ????
	//=====================================================================
	//----------------------------------------
	// MonoBehavior ???b?Z?[?W???n
	//  Unity???????R?[??????????́AMonoBehavior????p??
	//  ???????????????????Ƃɂ₲???__
	//----------------------------------------
	void Awake() { Awake_Inherit(); }
	void Start() { Start_Inherit(); }
	void Update() { Update_Inherit(); }
	void FixedUpdate() { FXUpdate_Inherit(); }
	/// <summary>
	/// Contacts while the character sits dragged in the slingshot are ignored, and hurt itself acts
	/// only while flying, so only an in-flight collision has any effect.
	/// </summary>
	void OnCollisionEnter2D( Collision2D coll ) { if( _state != STATE_DRAGGINGSLINGSHOT ) hurt(); }
	void OnCollisionExit2D( Collision2D coll ) { }

	//----------------------------------------
	// ?R?[???o?b?N?????֐?
	//  MonoBehavior??????Ȃ???????????b?Z?[?W???̊֐??????n
	//----------------------------------------
	protected virtual void Awake_Inherit()
	{
		_state = STATE_INITIALIZING;
		_arms = null;
		_animator = GetComponent<Animator>();
		// The collider stays off until draggingSlingshot, throwingFromSlingshot or fly turns it
		// back on, so nothing collides during initialization or charging.
		collider2D.enabled = false;
	}
	/// <summary>
	/// Waiting is the only state in which Idle plays, so this must run before the first scheduled
	/// Idle fires, or Idle returns without rescheduling and the idle loop ends for good.
	/// </summary>
	public void finishInit()
	{
		_state = STATE_WAITING;
	}
	protected virtual void Start_Inherit()
	{
		if ( 0 < _idleAnimCount )
		{
			// Only the first Idle call is scheduled here, and each Idle call schedules the next
			// one.
			Invoke("Idle", Random.Range(_idleAnimMin, _idleAnimMax));
		}
	}
	protected virtual void Update_Inherit()
	{
		// These are separate ifs rather than else-ifs, so a handler that changes state lets a
		// later check run in the same frame: Update_Hitting calling die sets STATE_DYING, and
		// Update_Dying then runs before the frame ends.
		if( _state == STATE_WAITING ) Update_Waiting();
		if( _state == STATE_WAITINGSLINGSHOT ) Update_WaitingSlingshot();
		if( _state == STATE_DRAGGINGSLINGSHOT ) Update_DraggingSlingshot();
		if( _state == STATE_FLYING ) Update_Flying();
		if( _state == STATE_HITTING ) Update_Hitting();
		if( _state == STATE_DYING ) Update_Dying();
	}
	protected virtual void FXUpdate_Inherit()
	{
	}

	//----------------------------------------
	// Update????State???Ƃ̊֐???????L?q
	//----------------------------------------
	protected virtual void Update_Waiting() { }
	protected virtual void Update_WaitingSlingshot() { }
	protected virtual void Update_DraggingSlingshot()
	{
		if( _arms != null ) _arms.updateArms(gameObject.transform);
	}
	protected virtual void Update_Flying()
	{
		// A negative vertical velocity means the body is past its peak, and the Bomb trigger is
		// set on every frame it keeps falling in this state.
		if( gameObject.rigidbody2D.velocity.y < 0 ) bomb();
	}
	protected virtual void Update_Hitting()
	{
		// Once speed drops below 0.02 the character is treated as at rest; die's own guard keeps
		// later frames from repeating it, since the state is then dying.
		if( rigidbody2D.velocity.magnitude < 0.02f ) die();
	}
	protected virtual void Update_Dying() { }

	//----------------------------------------
	//
	//----------------------------------------
	protected virtual void SetState(int state) { _state = state; }

	// Idle
	protected virtual void Idle()
	{
		if (_state != STATE_WAITING)
			return;

		// ??I
		int idleType = Random.Range(1, _idleAnimCount + 1);
		Animator.SetInteger("Idle", idleType);
		// The length test comes first, so with 2 sounds and idleType 3 the check stops before
		// indexing past the array and no sound plays.
		if (idleType <= _idleSounds.Length && _idleSounds[idleType - 1] != null && audio != null)
		{
			audio.clip = _idleSounds[idleType-1];
			audio.Play();
		}

		// ?Ċ|
		Invoke("Idle", Random.Range(_idleAnimMin, _idleAnimMax));
	}

	// Idle??҂A?j???[?V????̏????ɌĂꂽ??cAnimator?̎w??
	protected virtual void IdleStop()
	{
		// Zero is the one value Idle never writes, so this returns the Animator parameter to its
		// no-idle value.
		Animator.SetInteger("Idle", 0);
	}

	//----------------------------------------
	// ???̑????\?b?h
	//----------------------------------------
	// ???????????????ċp?????ɓ??](????)????????
	public virtual void chargingSlingshot()
	{
		// Goes through the _State property, so a subclass's SetState override runs.
		_State = STATE_CHARGINGSLINGSHOT;
		_animator.SetTrigger("Jump");
	}

	// Slingshot????v???????O?ɌĂ?
	public void waitInSlingshot()
	{
		_State = STATE_WAITINGSLINGSHOT;
		// The body is made kinematic so physics does not move it while it sits in the slingshot,
		// and throwingFromSlingshot hands it back to physics.
		rigidbody2D.isKinematic = true;
		_animator.SetTrigger("Drag");

		// ??????̐???
		if( _prefabArms != null )
		{
			// The arms are created at the character's pose and posed at once, and this Character
			// keeps the reference until flyFromSlingshot destroys them.
			_arms = (CharacterArms)Instantiate(_prefabArms, gameObject.transform.position, gameObject.transform.rotation );
			_arms.updateArms( transform );
		}
	}

	// Slingshot??????????????Ă?
	public void draggingSlingshot()
	{
		_State = STATE_DRAGGINGSLINGSHOT;
		if( _arms != null ) _arms.startDragging();
		// The collider is live from here on, but OnCollisionEnter2D ignores contacts until the
		// state leaves dragging.
		collider2D.enabled = true;
	}

	// Slingshot???痣???O?ɌĂ?
	public void throwingFromSlingshot()
	{
		collider2D.rigidbody2D.isKinematic = false;
		collider2D.enabled = true;
		
		// SE???o??
		if( _sndThrowingFromSlingshot != null ) { audio.clip = _sndThrowingFromSlingshot; audio.Play(); }
	}

	// Slingshot???痣??????o??????????Ă?
	public void flyFromSlingshot()
	{
		// The arms are destroyed and the reference cleared before flying, so the character no
		// longer holds a destroyed object.
		if( _arms != null ) { Destroy(_arms.gameObject); _arms = null; }
		fly();
	}
	
	// ??????Ԃֈڍs
	public virtual void fly()
	{
		// The guard keeps a repeated fly call from replaying the Fly trigger and the flying sound.
		if( _state != STATE_FLYING )
		{
			_State = STATE_FLYING;
			collider2D.enabled = true;
			_animator.SetTrigger("Fly");

			// SE???o??
			if( _sndFlying != null ) { audio.clip = _sndFlying; audio.Play(); }
		}
	}

	// Bomb?i?????????v?????K?w?????A?L?????N?^?[???????o???????O???ɌĂԁj
	void bomb()
	{
		_animator.SetTrigger("Bomb");
	}
	
	// ?q?b?g??Ԋ??x
	public virtual void hurt()
	{
		if( _state == STATE_FLYING )
		{
			// Moving to hitting here makes later collisions no-ops, since hurt only acts while
			// flying.
			_state = STATE_HITTING;
			_animator.SetTrigger("Hurt");

			// SE???o??
			if( _sndHit != null ) { audio.clip = _sndHit; audio.Play(); }
			
			// InGame?ɒm??
			if( InGame.Instance != null ) InGame.Instance.characterHurt(this);
		}
	}
	
	// ?L?????N?^?[?̑????ŌĂ?
	public virtual void die()
	{
		// The guard makes die act once, whether it is reached from Update_Hitting or from a
		// Destroyer trigger.
		if( _state != STATE_DYING )
		{
			_state = STATE_DYING;
			_animator.SetTrigger("Die");
			
			// InGame?ɒm??
			if( InGame.Instance != null ) InGame.Instance.characterDie(this);
		}
	}

	// ???
	public virtual void eliminate()
	{
		_state = STATE_ELIMINATED;

		// ?p?[?e?B?N??????
		if( _eliminateEffectPRFB != null )
		{
			GameObject particle = (GameObject)Instantiate( _eliminateEffectPRFB, transform.position, _eliminateEffectPRFB.transform.rotation );

			// SE???o??
			if( _sndDead != null ) { particle.audio.clip = _sndDead; particle.audio.Play(); }
		}

		Destroy( gameObject );
	}

	// UI?̏?Ƀ}?E?X?J?[?\???????邩????
	protected virtual bool UIOverlap( Vector3 screenPoint )
	{
		bool overlaped = false;
		// Every camera is tested, and the loop stops at the first one whose world point lies on a
		// UI-layer collider.
		foreach( Camera camera in Camera.allCameras )
		{
			Vector3 point = camera.ScreenToWorldPoint( screenPoint );
			Collider2D overlapped = Physics2D.OverlapPoint( point, 1 << LayerMask.NameToLayer("UI") );
			if( overlapped != null )
			{
				overlaped = true;
				break;
			}
		}
		return overlaped;
	}

	// ?K?E??̐????B
	public virtual bool SpecialUsed()
	{
		// ??W?I???ɂȂ????̓_???[?W???W?????[?????ƍ????Ȃ̂ŕK???菉???_??????
		return true;
	}
}
