/*
 * Runs one level from start to result. A singleton set in Awake is what characters call back into.
 * Start fits the cameras to the screen, pans from the obstacles to the slingshot and, after
 * _initializingTime, finishInitializing moves _state from INIT to TUTORIAL or PLAY. During play,
 * characters are loaded from the end of _ammunitions into the slingshot and tracked in
 * _ammunitionsThrowedAlive until they die. Taps either fire a pending airstrike or switch the
 * camera target. checkGameEnd, ending and finishEnding decide the result, and a win rewards unused
 * characters before stars are saved.
 */
using UnityEngine;
using System.Collections.Generic;

public class InGame : MonoBehaviour {
	/// <summary>
	/// Integer states: _state goes from INIT to TUTORIAL or PLAY, then to ENDING and finally END.
	/// </summary>
	private const int STATE_INIT = 0;
	private const int STATE_PLAY = 1;
	private const int STATE_TUTORIAL = 2;
	private const int STATE_PAUSE = 4;
	private const int STATE_ENDING = 6;
	private const int STATE_END = 7;

	/// <summary>
	/// Seconds between a throw (or the initial pan) and loading the next character; Update counts
	/// this down.
	/// </summary>
	private const float DT_CHARGINGSLINGSHOT = 2.0f;
	/// <summary>
	/// Seconds the camera stays on the obstacles before panning to the slingshot.
	/// </summary>
	private const float DT_INITIALPAN = 1f;

	private enum CameraTarget {
		None, Slingshot, ObstaclesPosition, Character
	}

	[SerializeField]
	private CameraMotion _cameraMain;
	public CameraMotion CameraMain {
		get { return _cameraMain; }
		set { _cameraMain = value; }
	}
	private Camera _cameraGUI;
	public Camera CameraGUI {
		get { return _cameraGUI; }
		set { _cameraGUI = value; }
	}

	[SerializeField]
	private int _targetScore1Star;
	[SerializeField]
	private int _targetScore2Star;
	[SerializeField]
	private int _targetScore3Star;
	[SerializeField]
	private List<Character> _ammunitions;
	[SerializeField]
	private ShotPath _shotPathPrefab;
	[SerializeField]
	private Slingshot _slingshot;
	public Slingshot _Slingshot {
		get { return _slingshot; }
		set { _slingshot = value; }
	}
	[SerializeField]
	private float _initializingTime = 1f;
	[SerializeField]
	private float _endingTime = 5f;
	// Object that will be the camera's target at playing phase.
	[SerializeField]
	private Transform _charactersPosition;
	[SerializeField]
	private Transform _obstaclesPosition;
	private CameraTarget _cameraTarget;
	// The balloon-ish text
	[SerializeField]
	private ScoreLabel _prefabScoreLabel;
	// Music and sounds
	[SerializeField]
	private AudioClip _BGM;
	[SerializeField]
	private AudioClip _sndLevelWin;
	[SerializeField]
	private AudioClip _sndLevelLose;

	// Airstrike waiting to be used, null when none.
	public PwpAirstrike _pwpAirstrike;

	/// <summary>
	/// Set in Awake, so other components can use it from their Start on; a later InGame replaces
	/// it.
	/// </summary>
	private static InGame _instance = null;
	public static InGame Instance {
		get { return _instance; }
	}
	private int _score;
	private int _state;
	/// <summary>
	/// Countdown in seconds; zero means no charge is pending.
	/// </summary>
	private float _dtChargeSlingshot;
	private bool _showingTutorialExtraCat;
	private bool _showingTutorialAirstrike;
	private bool _showingTutorialFat;

	/// <summary>
	/// Characters loaded or thrown that have not died yet; the level cannot be lost while any
	/// remain.
	/// </summary>
	private List<Character> _ammunitionsThrowedAlive = new List<Character>();
	private Vector3 _lastPointerDown;
	/// <summary>
	/// False when a press began on the UI or was refused in OnPointerDown, so the matching release
	/// is ignored.
	/// </summary>
	private bool _validPointerDown;

	void Awake() {
		_cameraTarget = CameraTarget.None;
		_instance = this;
	}

	void Start() {
		_state = STATE_INIT;
		_dtChargeSlingshot = 0f;
		initAmmunitions();
		if (_slingshot == null) {
			_slingshot = GameObject.Find("Slingshot").GetComponent<Slingshot>();
		}
		if (_charactersPosition == null) {
			_charactersPosition = _slingshot.transform;
		}
		// The camera starts over the obstacles, the same place the first pan targets.
		_cameraMain.transform.position = _obstaclesPosition.position;

		// The reference layout is 800x480. On a taller screen the size grows by ratioH/ratioW:
		// 480x800 gives 0.6 and 1.667, so size 5 becomes about 13.9, which keeps the visible width
		// at about 16.7 units.
		float ratioW = Screen.width / 800f;
		float ratioH = Screen.height / 480f;
		float size = _cameraMain.camera.orthographicSize;
		if (ratioW < ratioH) {
			// portrait
			size = size * ratioH / ratioW;
		}
		_cameraMain.camera.orthographicSize = size;

		initialPanCameraToObstaclesPosition();

		// The GUI camera gets the same orthographic size as the main camera.
		_cameraGUI = GameObject.Find("GUI Camera").GetComponent<Camera>();
		_cameraGUI.camera.orthographicSize = size;

		// Play cannot begin until finishInitializing runs, _initializingTime seconds from now.
		Invoke("finishInitializing", _initializingTime);

		// Music
		if (GameMain.Instance != null && _BGM != null) {
			GameMain.Instance.Sound.playBGM(_BGM);
		}

		if (BxAds.GetInstance() != null) {
			BxAds.GetInstance().EnterGame();
		}
	}

	/// <summary>
	/// Calls finishInit on every Enemy, Obstacle and Character in the scene. It then enters the
	/// tutorial state when there is no GameMain or its Tutorial flag is set, and plain play
	/// otherwise.
	/// </summary>
	private void finishInitializing() {
		Enemy[] arrE = FindObjectsOfType(typeof(Enemy)) as Enemy[];
		foreach (Enemy en in arrE) {
			en.finishInit();
		}
		Obstacle[] arrO = FindObjectsOfType(typeof(Obstacle)) as Obstacle[];
		foreach (Obstacle ob in arrO) {
			ob.finishInit();
		}
		Character[] arrC = FindObjectsOfType(typeof(Character)) as Character[];
		foreach (Character ch in arrC) {
			ch.finishInit();
		}
		
		_state = STATE_PLAY;
		if (GameMain.Instance == null || (GameMain.Instance != null && GameMain.Instance.Tutorial))
		{
			_state = STATE_TUTORIAL;
			checkTutorial();
		}
	}

	void Update() {
		// Only touches are read here, routed by phase; touches in any other phase call nothing.
		foreach (Touch t in Input.touches) {
			if (t.phase == TouchPhase.Began) {
				OnPointerDown(t.position, t.fingerId);
			} else if (t.phase == TouchPhase.Ended) {
				OnPointerUp(t.position, t.fingerId);
			} else if (t.phase == TouchPhase.Moved || t.phase == TouchPhase.Stationary) {
				OnPointerMove(t.position, t.fingerId);
			}
		}

		if (_state == STATE_TUTORIAL) {
			checkTutorial();
		} else if (_state == STATE_PLAY) {
			// Charging, end checks and the back key only run in play, so none of them act during
			// the tutorial or after ending has begun.
			if (_dtChargeSlingshot > 0f) {
				// Charging slingshot after delay. Waiting for _Character to reach _CharacterPos.
				_dtChargeSlingshot -= Time.deltaTime;
				if (_dtChargeSlingshot <= 0f) {
					_dtChargeSlingshot = 0f;
					chargeSlingshot();
				}
			}
			checkGameEnd();

			if (Input.GetKeyUp(KeyCode.Escape)) {
				InGameGUI.Instance.onBack();
			}
		}
	}

	private void OnPointerDown(Vector3 mousePosition, int touchId) {
		_validPointerDown = true;
		// A press on a collider in the UI layer, found through the GUI camera, belongs to the GUI:
		// camera touch is disabled and the release is ignored.
		var coll = Physics2D.OverlapPoint(_cameraGUI.ScreenToWorldPoint(mousePosition), 
			1 << LayerMask.NameToLayer("UI"));
		if (coll == null) {
			if (_state != STATE_PLAY ) {
				// I don't want to let user change camera target if game is ending/ended.
				_cameraMain.TouchEnabled = false;
			}

			// The press counts while an airstrike waits, while the camera is not following a
			// character, or once that character's special is used; otherwise it is marked invalid.
			if (_pwpAirstrike != null ||
			    _cameraTarget != CameraTarget.Character ||
			    _cameraMain.Target.GetComponent<Character>().SpecialUsed()) {
				Vector3 wPos = _cameraMain.GetComponent<Camera>().ScreenToWorldPoint(mousePosition);
				// Stored in main-camera world space so the release can be compared against it.
				_lastPointerDown = wPos;
			} else {
				_validPointerDown = false;
			}
		} else {
			_validPointerDown = false;
			_cameraMain.TouchEnabled = false;
		}
	}

	private void OnPointerUp(Vector3 mousePosition, int touchId) {
		if (_validPointerDown) {
			Vector3 wPos = _cameraMain.GetComponent<Camera>().ScreenToWorldPoint(mousePosition);
			// A release within 0.1 world units of the press is a tap; anything farther is a drag.
			Vector3 dPos = _lastPointerDown - wPos;

			if (_pwpAirstrike != null) {
				if (dPos.magnitude < 0.1f) {
					// On a tap the airstrike fires at the press point and is cleared, so it can be
					// used only once.
					_pwpAirstrike.Use(_lastPointerDown);
					_pwpAirstrike = null;
					InGameGUI.Instance.throwAirstrike();
					
				} else {
					if (_state == STATE_PLAY) {
						panCameraToNone();
					}
				}
			} else {
				if (_state == STATE_PLAY) {
					if (dPos.magnitude < 0.1f) {
						// Switch focus between objects.
						switchCameraTarget();
					} else {
						// Pan not to focus on anything
						panCameraToNone();
					}
				}
			}
		}
		// Re-enabled after every release, undoing any disable made on press.
		_cameraMain.TouchEnabled = true;
	}

	private void OnPointerMove(Vector3 mousePosition, int touchId) {
	}

	private void initAmmunitions() {
		// Only fills the list when none was assigned in the inspector.
		if (_ammunitions == null) {
			_ammunitions = new List<Character>();
			GameObject[] gObjs = GameObject.FindGameObjectsWithTag("Character");
			foreach (GameObject gObj in gObjs) {
				Character c = gObj.GetComponent<Character>();
				_ammunitions.Add(c);
			}
		}
	}

	private void checkTutorial() {
		// Acts only while no tutorial is on screen; when showNextTutorial returns false, play
		// begins.
		if (! InGameGUI.Instance.getShowingTutorial()) {
			// Keep scanning for next tutorial when any showing tutorial has ended.
			bool respond = InGameGUI.Instance.showNextTutorial();
			if (!respond) {
				// If no next tutorial, tutorial phase has ended.
				_state = STATE_PLAY;
			}
		}
	}

	public void startChargeSlingshot() {
		_dtChargeSlingshot = DT_CHARGINGSLINGSHOT;
	}

	private void chargeSlingshot() {
		if (_ammunitions.Count > 0) {
			// Takes the last element, the same one getNextCharacter and lastAmmoPosition treat as
			// next; it counts as thrown-alive as soon as it is loaded.
			Character theOne = _ammunitions[_ammunitions.Count - 1];
			_ammunitions.RemoveAt(_ammunitions.Count - 1);
			_ammunitionsThrowedAlive.Add(theOne);
			
			_slingshot.chargeCharacter(theOne);
		}
	}

	private void throwScoreLabel(int score, Vector3 pos, Quaternion rot) {
		// The label always sits at z -5, whatever the depth of the source.
		pos.z = -5;
		ScoreLabel scoreLabel = (ScoreLabel) Instantiate(_prefabScoreLabel, pos, rot);
		scoreLabel._Score = score;
	}
	
	public void addToScore(int score) {
		// Adds without checking state and pushes the new total to the GUI.
		_score += score;
		InGameGUI.Instance.updateScore(_score);
	}
	
	public void addToScore(int score, Vector3 pos, Quaternion rot) {
		addToScore(score, pos, rot, false);
	}
	
	public void addToScore(int score, Vector3 pos, Quaternion rot, bool forced) {
		// Unless forced, points are dropped outside play and ending; survivor rewards at the end
		// pass forced=true to get through.
		if (!forced) {
			if (_state != STATE_PLAY && _state != STATE_ENDING) {
				return;
			}
		}
		addToScore(score);
		throwScoreLabel(score, pos, rot);
	}

	// Callback method from Character when dragging Slingshot.
	public void draggingSlingshot() {
		// Stops camera movement while aiming; characterThrowed turns it back on.
		_cameraMain.Move = false;
	}
	
	// Callback method from Character when throwed / released by Slingshot.
	public void characterThrowed(Character character) {
		_cameraMain.Move = true;
		panCameraToCharacter(character);
		// Character's path
		_shotPathPrefab.clearPath();
		_shotPathPrefab.follow(character);
		// Recharge slingshot after a delay.
		startChargeSlingshot();
	}

	// Callback method from Character when hurt
	public void characterHurt(Character character) {
		_shotPathPrefab.stopFollowing();
		// Leaves any followed character when one is hurt, whichever character was hurt.
		if (_cameraTarget == CameraTarget.Character) {
			panCameraToObstaclesPosition();
		}
	}

	// Callback method from Character when die.
	public void characterDie(Character character) {
		if (_state == STATE_PLAY) {
			// Only pans away if the camera is following this exact character.
			if (_cameraTarget == CameraTarget.Character && _cameraMain.Target == character.transform) {
				panCameraToObstaclesPosition();
			}
		}
		// Removed in every state, so finishEnding can see the list empty.
		_ammunitionsThrowedAlive.Remove(character);
	}

	private void checkGameEnd() {
		// With no Enemy left the level is won, and ending(true) gives falling pieces _endingTime
		// before the result.
		Enemy enemy = FindObjectOfType(typeof(Enemy)) as Enemy;
		if (enemy == null) {
			ending(true);
		} else {
			// Lost only with an empty queue, no living thrown character and nothing loaded. If any
			// obstacle or enemy body is still awake, finishEnding waits _endingTime and then
			// rechecks; otherwise it runs at once.
			if (_ammunitions.Count <= 0 && _ammunitionsThrowedAlive.Count <= 0 && _slingshot._Character == null) {
				// Lose with extra ending time if there are stuffs still moving.
				bool endingTime = false;
				Obstacle[] obsts = FindObjectsOfType(typeof(Obstacle)) as Obstacle[];
				foreach (Obstacle obst in obsts) {
					if (! obst.rigidbody2D.IsSleeping()) {
						endingTime = true;
					}
				}
				if (! endingTime) {
					Enemy[] enemys = FindObjectsOfType(typeof(Enemy)) as Enemy[];
					foreach (Enemy enemyL in enemys) {
						if (! enemyL.rigidbody2D.IsSleeping()) {
							endingTime = true;
						}
					}
				}
				if (endingTime) {
					ending(true);
				} else {
					ending(false);
				}
			}
		}
	}

	// Called when game has been won/lost.
	private void ending(bool withEndingTime) {
		// Leaving PLAY stops Update from calling checkGameEnd again.
		_state = STATE_ENDING;
		_cameraMain.TouchEnabled = false;
		if (withEndingTime) {
			Invoke("finishEnding", _endingTime);
		} else {
			finishEnding();
		}
	}
	
	private void finishEnding() {
		// Rechecks instead of trusting checkGameEnd: no enemies means a win; otherwise it is a
		// loss only if all characters are still used up. If neither holds, nothing is called here.
		Enemy enemy = FindObjectOfType(typeof(Enemy)) as Enemy;
		if (enemy == null) {
			gameWin();
		} else {
			if (_ammunitions.Count <= 0 && _ammunitionsThrowedAlive.Count <= 0 && _slingshot._Character == null) {
				gameLose();
			}
		}
	}

	private void gameWin() {
		_state = STATE_END;
		_cameraMain.TouchEnabled = false;
		// Pans to the slingshot only when unused characters remain to be rewarded.
		if (_ammunitions.Count > 0 || _slingshot._Character != null) {
			panCameraToSlingshot();
		}
		checkUnusedCharacter();
	}

	/// <summary>
	/// Works as a chain: each call rewards one unused character with a forced score, first the
	/// loaded one and then the queue from its end, and re-invokes itself one second later. One
	/// loaded and two queued give three rewards about a second apart, then the final step.
	/// </summary>
	private void checkUnusedCharacter() {
		if (_slingshot._Character != null) {
			Character theC = _slingshot._Character;
			addToScore(theC._RewardOnSurvive, 
				theC.transform.position, theC.transform.rotation, true);
			_slingshot._Character = null;
			Invoke("checkUnusedCharacter", 1f);
		} else if (_ammunitions.Count > 0) {
			Character theC = _ammunitions[_ammunitions.Count - 1];
			addToScore(theC._RewardOnSurvive, 
			           theC.transform.position, theC.transform.rotation, true);
			_ammunitions.RemoveAt(_ammunitions.Count - 1);
			Invoke("checkUnusedCharacter", 1f);
		} else {
			LevelData ld = GameMain.Instance != null ? GameMain.Instance.getSelectedLevelData() : null;
			// Stars start at 1 and rise with the 2- and 3-star targets: with targets 1000 and
			// 2000, a score of 1500 gives 2.
			int stars = 1;
			if (_score >= _targetScore2Star) {
				stars = 2;
			}
			if (_score >= _targetScore3Star) {
				stars = 3;
			}
			// Saves only on a new best score, so stars are stored together with that best.
			if (ld != null && _score > ld.BestScore) {
				ld.BestScore = _score;
				ld.Stars = stars;
				GameMain.Instance.saveLevel(ld);
			}
			
			// Unlocks and saves the next level if it is still locked.
			ld = GameMain.Instance != null ? GameMain.Instance.getNextLevelData() : null;
			if (ld != null && ld.Locked) {
				ld.Locked = false;
				GameMain.Instance.saveLevel(ld);
			}

			if (GameMain.Instance != null && _sndLevelWin != null) {
				GameMain.Instance.Sound.playSound(_sndLevelWin, 1, false);
			}
			
			InGameGUI.Instance.WinGame(_score, stars);
		}
	}
	
	private void gameLose() {
		_state = STATE_END;
		// Disables the camera component itself, while gameWin only disables its touch.
		_cameraMain.enabled = false;

		if (GameMain.Instance != null && _sndLevelLose != null) {
			GameMain.Instance.Sound.playSound(_sndLevelLose, 1, false);
		}

		// Bring to end point
		InGameGUI.Instance.LoseGame();
	}

	private void initialPanCameraToObstaclesPosition() {
		panCameraToObstaclesPosition();
		_cameraMain.Track = true;
		// After DT_INITIALPAN seconds the camera moves to the slingshot and the first charge
		// countdown starts.
		Invoke("initialPanCameraToSlingshot", DT_INITIALPAN);
	}

	private void initialPanCameraToSlingshot() {
		panCameraToSlingshot();
		startChargeSlingshot();
	}

	public void panCameraToSlingshot() {
		_cameraTarget = CameraTarget.Slingshot;
		// Targets _charactersPosition, which Start sets to the slingshot when unassigned.
		_cameraMain.Target = _charactersPosition.transform;
	}

	public void panCameraToObstaclesPosition() {
		_cameraTarget = CameraTarget.ObstaclesPosition;
		_cameraMain.Target = _obstaclesPosition;
	}

	public void panCameraToCharacter(Character character) {
		_cameraTarget = CameraTarget.Character;
		_cameraMain.Target = character.transform;
	}

	public void panCameraToNone() {
		_cameraTarget = CameraTarget.None;
		_cameraMain.Target = null;
	}

	public void switchCameraTarget() {
		// A tap toggles from the slingshot to the obstacles; from any other target, including a
		// character or none, it goes to the slingshot.
		if (_cameraTarget == CameraTarget.Slingshot) {
			panCameraToObstaclesPosition();
		} else {
			panCameraToSlingshot();
		}
	}

	public void addAmmunition(Character c) {
		// Inserted at the front, so it is loaded after every character already queued.
		_ammunitions.Insert(0, c);
	}

	/// <summary>
	/// Returns the queued character farthest along x on the side where the next one lies: if it is
	/// right of the slingshot the maximum x wins, otherwise the minimum. With an empty queue it
	/// returns the slingshot position, and with no slingshot zero.
	/// </summary>
	public Vector3 lastAmmoPosition() {
		Vector3 retVal = Vector3.zero;
		if (_slingshot != null) {
			Vector3 pSling = _slingshot.transform.position;
			if (_ammunitions.Count > 0) {
				Character last = _ammunitions[_ammunitions.Count - 1];
				Vector3 dPos = last.transform.position - pSling;
				if (dPos.x > 0) {
					Transform retT = last.transform;
					float maxValue = float.MinValue;
					foreach (Character c in _ammunitions) {
						if (c.transform.position.x > maxValue) {
							retT = c.transform;
							maxValue = c.transform.position.x;
						}
					}
					retVal = retT.position;
				} else {
					Transform retT = last.transform;
					float minValue = float.MaxValue;
					foreach (Character c in _ammunitions) {
						if (c.transform.position.x < minValue) {
							retT = c.transform;
							minValue = c.transform.position.x;
						}
					}
					retVal = retT.position;
				}
			} else {
				retVal = _slingshot.transform.position;
			}
		}
		return retVal;
	}

	public int getTargetScore1Star() {
		return _targetScore1Star;
	}

	public int getTargetScore2Star() {
		return _targetScore2Star;
	}

	public int getTargetScore3Star() {
		return _targetScore3Star;
	}

	public int getScore() {
		return _score;
	}

	// Returning which Character in queue, which is the first/next one.
	public Character getNextCharacter() {
		// The loaded character comes first, then the end of the queue; the result is null when
		// both are empty.
		Character retVal = _slingshot._Character;
		if (retVal == null) {
			if (_ammunitions.Count > 0) {
				retVal = _ammunitions[_ammunitions.Count - 1];
			}
		}
		return retVal;
	}
}
