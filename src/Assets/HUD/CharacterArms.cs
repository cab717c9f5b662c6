/*
 * Poses stretched arm and leg sprites so that each limb spans the gap between its joints.
 * updateArms copies the character's position and rotation onto _unions, then for each of the four
 * limbs places the sprite at the midpoint of hand and shoulder, or foot and hip. It then turns the
 * sprite along that line and scales its x so its width equals the joint distance. startDragging,
 * end and eliminate only set _state. Character creates this object, calls updateArms each frame
 * while dragging, and destroys it on launch.
 */
using UnityEngine;

public class CharacterArms : MonoBehaviour
{
	//=====================================================================
	// ??
	//=====================================================================
	enum State{
		Waiting,
		Dragging,
		Ending,
		Eliminate,
	};
	//=====================================================================

	//=====================================================================
	// ??ē???????o?ϐ?
	//=====================================================================
	//------------------------------
	// ?r
	//------------------------------
	[SerializeField] private SpriteRenderer _leftArm;
	[SerializeField] private SpriteRenderer _leftHand;
	[SerializeField] private Transform _leftShoulder;

	[SerializeField] private SpriteRenderer _rightArm;
	[SerializeField] private SpriteRenderer _rightHand;
	[SerializeField] private Transform _rightShoulder;

	//------------------------------
	// ??
	//------------------------------
	[SerializeField] private SpriteRenderer _leftLeg;
	[SerializeField] private SpriteRenderer _leftFoot;
	[SerializeField] private Transform _leftHip;

	[SerializeField] private SpriteRenderer _rightLeg;
	[SerializeField] private SpriteRenderer _rightFoot;
	[SerializeField] private Transform _rightHip;

	//------------------------------
	// Gameobject
	//------------------------------
	[SerializeField] private Transform _unions;
	//=====================================================================


	//=====================================================================
	// ?ē???????o?ϐ?
	//=====================================================================
	State _state;

	
	//=====================================================================
	// ??
	//=====================================================================
	void Awake()
	{
		_state = State.Waiting;
		// Only the four limb renderers are switched on, and the hand and foot renderers keep
		// whatever state they have.
		_leftArm.enabled = true;
		_rightArm.enabled = true;
		_leftLeg.enabled = true;
		_rightLeg.enabled = true;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	//----------------------------------------
	// ?P????郁??h
	//----------------------------------------
	// ??????????ʒu???痣????悤??????
	public void startDragging()
	{
		_state = State.Dragging;
	}
	
	// ???߂????悤??????
	public void end()
	{
		_state = State.Ending;
	}

	// ???????悤??????
	public void eliminate()
	{
		_state = State.Eliminate;
	}

	// ???W?X?V
	public void updateArms( Transform transform )
	{
		// ?L?????N?^?[??????ار?W?ɒǏ][????i?J?????ύX???????]
		_unions.position = transform.position;
		// The character's pose is copied before any joint is read, so the joint positions below
		// are taken after this frame's move.
		_unions.eulerAngles = transform.eulerAngles;
		
		// ?X?v???C?g?̒?????????w????o??
		float spritePixelPerUnit = _leftArm.sprite.textureRect.width / _leftArm.sprite.bounds.size.x;
		// Converts the sprite rect width to world units, e.g. 64 pixels at 100 per unit is 0.64;
		// the left arm's sprite sets this width for all four limbs.
		float spriteUnitWidth = _leftArm.sprite.rect.width / spritePixelPerUnit;
		
		//----------------------------------------
		// ???r
		//----------------------------------------
		// ?ʒu?Ŕz?u
		Vector3 handPosition = _leftHand.transform.position;
		Vector2 sPointA = Vector2.zero;
		sPointA.Set( handPosition.x, handPosition.y );
		Vector2 sPointB = Vector2.zero;
		sPointB.Set( _leftShoulder.position.x, _leftShoulder.position.y );
		// Halfway between hand and shoulder, e.g. a hand at (0,0) and a shoulder at (2,0) centre
		// the arm at (1,0).
		Vector2 armCenter = Vector2.Lerp( sPointA, sPointB, 0.5f );
		_leftArm.gameObject.transform.position = armCenter;
		
		// ?p?x???v?Z
		Vector2 armDir = _leftShoulder.position - handPosition;
		Vector3 eularAngles = _leftArm.transform.rotation.eulerAngles;
		// Atan2 gives the angle of the hand-to-shoulder line, and subtracting 180 turns the
		// sprite's x axis toward the hand, e.g. a direction of (2,0) gives 0 degrees and then
		// -180.
		eularAngles.z = Mathf.Atan2(armDir.y, armDir.x) * Mathf.Rad2Deg - 180;
		_leftArm.transform.eulerAngles = eularAngles;
		
		// ?傫??????
		float armScale = armDir.magnitude / spriteUnitWidth;
		Vector3 size = _leftArm.transform.localScale;
		// Only x is stretched, and the limb keeps its thickness and depth scale.
		size.Set( armScale, size.y, size.z );
		_leftArm.transform.localScale = size;
		
		
		//----------------------------------------
		// ?E?r
		//----------------------------------------
		// ?ʒu?Ŕz?u
		handPosition = _rightHand.transform.position;
		// The right arm repeats the same midpoint, angle and scale steps, reusing the left arm's
		// vectors.
		sPointA.Set( handPosition.x, handPosition.y );
		sPointB.Set( _rightShoulder.position.x, _rightShoulder.position.y );
		armCenter = Vector2.Lerp( sPointA, sPointB, 0.5f );
		_rightArm.gameObject.transform.position = armCenter;
		
		// ?p?x???v?Z
		armDir = _rightShoulder.position - handPosition;
		eularAngles = _rightArm.transform.rotation.eulerAngles;
		eularAngles.z = Mathf.Atan2(armDir.y, armDir.x) * Mathf.Rad2Deg - 180;
		_rightArm.transform.eulerAngles = eularAngles;
		
		// ?傫??????
		armScale = armDir.magnitude / spriteUnitWidth;
		size = _rightArm.transform.localScale;
		size.Set( armScale, size.y, size.z );
		_rightArm.transform.localScale = size;
		
		
		//----------------------------------------
		// ????
		//----------------------------------------
		// ?ʒu?Ŕz?u
		Vector3 footPosition = _leftFoot.transform.position;
		// Legs use the same steps with the foot in place of the hand and the hip in place of the
		// shoulder.
		sPointA.Set( footPosition.x, footPosition.y );
		sPointB.Set( _leftHip.position.x, _leftHip.position.y );
		Vector2 legCenter = Vector2.Lerp( sPointA, sPointB, 0.5f );
		_leftLeg.gameObject.transform.position = legCenter;
		
		// ?p?x???v?Z
		Vector2 legDir = _leftHip.position - footPosition;
		eularAngles = _leftLeg.transform.rotation.eulerAngles;
		eularAngles.z = Mathf.Atan2(legDir.y, legDir.x) * Mathf.Rad2Deg - 180;
		_leftLeg.transform.eulerAngles = eularAngles;
		
		// ?傫??????
		float legScale = legDir.magnitude / spriteUnitWidth;
		size = _leftLeg.transform.localScale;
		size.Set( legScale, size.y, size.z );
		_leftLeg.transform.localScale = size;
		
		
		//----------------------------------------
		// ?E??
		//----------------------------------------
		// ?ʒu?Ŕz?u
		footPosition = _rightFoot.transform.position;
		sPointA.Set( footPosition.x, footPosition.y );
		sPointB.Set( _rightHip.position.x, _rightHip.position.y );
		legCenter = Vector2.Lerp( sPointA, sPointB, 0.5f );
		_rightLeg.gameObject.transform.position = legCenter;
		
		// ?p?x???v?Z
		legDir = _rightHip.position - footPosition;
		eularAngles = _rightLeg.transform.rotation.eulerAngles;
		eularAngles.z = Mathf.Atan2(legDir.y, legDir.x) * Mathf.Rad2Deg - 180;
		_rightLeg.transform.eulerAngles = eularAngles;
		
		// ?傫??????
		legScale = legDir.magnitude / spriteUnitWidth;
		size = _rightLeg.transform.localScale;
		size.Set( legScale, size.y, size.z );
		_rightLeg.transform.localScale = size;
	}
}
