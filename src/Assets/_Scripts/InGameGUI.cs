/*
 * Runs a level's on-screen controls: the score, the win and lose panels, the pause menu, and three
 * power-up counters backed by store tickets. Awake records the instance and hides the panels;
 * Start wires the buttons and fills the counters. The extra-cat and bigger-cat power-ups spend a
 * ticket at the click through takeTicket, which takes one from the Store, saves it and redraws the
 * counters. The airstrike only arms an instance on InGame, and InGame later calls throwAirstrike
 * to spend its ticket. The navigation methods set Time.timeScale back to 1 before going through
 * GameMain, because pausing sets it to 0.
 */
using UnityEngine;
using Market;

public class InGameGUI : MonoBehaviour {
	[SerializeField]
	private TextMesh _scoreText;
	[SerializeField]
	private TutorialGUIHandler _tutorialGUIHandler;
	[SerializeField]
	private MenuPause _menuPause;

	// Win and lose panels
	[SerializeField]
	private GameObject _winPanel;
	[SerializeField]
	private TextMesh _winScoreText;
	[SerializeField]
	private GameObject[] _winStars;
	[SerializeField]
	private Button _winRetryButton;
	[SerializeField]
	private Button _winLevelsButton;
	[SerializeField]
	private Button _winNextButton;
	[SerializeField]
	private GameObject _losePanel;
	[SerializeField]
	private Button _loseRetryButton;
	[SerializeField]
	private Button _loseLevelsButton;

	// Power-ups
	[SerializeField]
	private ButtonCounter _extraCatButton;
	[SerializeField]
	private ButtonCounter _fatButton;
	[SerializeField]
	private ButtonCounter _airstrikeButton;
	[SerializeField]
	private Character _extraCatPrefab;
	// Distance left of the last waiting character where the extra one is put.
	[SerializeField]
	private float _extraCatSpacing = 1f;
	[SerializeField]
	private float _fatScale = 1.5f;
	[SerializeField]
	private float _fatMass = 2f;
	[SerializeField]
	private PwpAirstrike _airstrikePrefab;

	/// <summary>
	/// Each Awake overwrites this, so it points at the most recently woken HUD.
	/// </summary>
	private static InGameGUI _instance = null;
	public static InGameGUI Instance {
		get { return _instance; }
	}

	void Awake() {
		_instance = this;
		_winPanel.SetActive(false);
		_losePanel.SetActive(false);
		_menuPause.gameObject.SetActive(false);
	}

	void Start() {
		_winRetryButton.setClick(RetryClick);
		_winLevelsButton.setClick(LevelsClick);
		_winNextButton.setClick(NextClick);
		_loseRetryButton.setClick(RetryClick);
		_loseLevelsButton.setClick(LevelsClick);
		// Added after ButtonCounter's own handler, which releases the button.
		_extraCatButton.Click += ExtraCatClick;
		_fatButton.Click += FatClick;
		_airstrikeButton.Click += AirstrikeClick;

		updateScore(0);
		refreshCounters();
	}

	public void updateScore(int score) {
		_scoreText.text = score.ToString();
	}

	public void WinGame(int score, int stars) {
		_winScoreText.text = score.ToString();
		// With stars = 2, the first two stars are shown and the third hidden. Any value of 3 or
		// more shows all three, and 0 or less shows none.
		for (int i = 0; i < _winStars.Length; i++) {
			_winStars[i].SetActive(i < stars);
		}
		_winPanel.SetActive(true);
	}

	public void LoseGame() {
		_losePanel.SetActive(true);
	}

	// Back key: closes the store if open, else shows or hides the pause menu.
	public void onBack() {
		// Takes any one StoreGUIHandler in the scene. In a level built by Scenes there is only the
		// HUD's.
		StoreGUIHandler store = (StoreGUIHandler)FindObjectOfType(typeof(StoreGUIHandler));
		if (store != null && store.getStoreOpen()) {
			store.closeStore();
			return;
		}
		// Toggles on the pause menu's own active flag. A timeScale of 0 freezes the time-scaled
		// updates while the menu is open.
		bool pause = !_menuPause.gameObject.activeSelf;
		_menuPause.gameObject.SetActive(pause);
		Time.timeScale = pause ? 0 : 1;
	}

	public bool getShowingTutorial() {
		return _tutorialGUIHandler != null && _tutorialGUIHandler.getShowingTutorial();
	}

	public bool showNextTutorial() {
		bool showing = _tutorialGUIHandler != null && _tutorialGUIHandler.showNextTutorial();
		// A gift tutorial may have given tickets.
		refreshCounters();
		return showing;
	}

	public void retryLevel() {
		// Resets before loading; otherwise a retry from the pause menu would start the level with
		// time stopped.
		Time.timeScale = 1;
		LevelData ld = GameMain.Instance.getSelectedLevelData();
		GameMain.Instance.gotoLevel(ld.World, ld.Level);
	}

	public void gotoLevels() {
		Time.timeScale = 1;
		GameMain.Instance.gotoWorld(GameMain.Instance.getSelectedWorld());
	}

	// Called by InGame once the armed airstrike has been dropped.
	public void throwAirstrike() {
		takeTicket(StoreHelper.getAirstrikeTicket());
	}

	private void RetryClick(Button button, Vector3 pointer) {
		playClick(button);
		retryLevel();
	}

	private void LevelsClick(Button button, Vector3 pointer) {
		playClick(button);
		gotoLevels();
	}

	private void NextClick(Button button, Vector3 pointer) {
		playClick(button);
		LevelData ld = GameMain.Instance.getNextLevelData();
		// getNextLevelData is null after the last level, so the click then only plays its sound.
		if (ld != null) {
			GameMain.Instance.gotoLevel(ld.World, ld.Level);
		}
	}

	private void ExtraCatClick(Button button, Vector3 pointer) {
		playClick(button);
		// The ticket is spent first, and with no ticket no cat appears.
		if (!takeTicket(StoreHelper.getExtraCatTicket())) {
			return;
		}
		Vector3 pos = InGame.Instance.lastAmmoPosition();
		// Places the new cat _extraCatSpacing to the left of the last waiting cat: with the last
		// at x −6.6 and spacing 1, it goes to −7.6.
		pos.x -= _extraCatSpacing;
		Character cat = (Character)Instantiate(_extraCatPrefab, pos, Quaternion.identity);
		cat.rigidbody2D.isKinematic = true;
		cat.finishInit();
		InGame.Instance.addAmmunition(cat);
	}

	private void FatClick(Button button, Vector3 pointer) {
		playClick(button);
		Character next = InGame.Instance.getNextCharacter();
		// Checks for a cat before taking the ticket, so no ticket is spent when there is nothing
		// to enlarge.
		if (next == null || !takeTicket(StoreHelper.getFatsTicket())) {
			return;
		}
		// Multiplies on top of the current values, so a cat made bigger twice grows 1.5 × 1.5 =
		// 2.25 times and gets four times the mass.
		next.transform.localScale = next.transform.localScale * _fatScale;
		next.rigidbody2D.mass = next.rigidbody2D.mass * _fatMass;
	}

	// Arms the airstrike; its ticket is taken when it is dropped.
	private void AirstrikeClick(Button button, Vector3 pointer) {
		playClick(button);
		Ticket ticket = StoreHelper.getAirstrikeTicket();
		// Arms at most one airstrike at a time. It needs at least one ticket but leaves the ticket
		// in place.
		if (InGame.Instance._pwpAirstrike != null || ticket == null || ticket.Quantity < 1) {
			return;
		}
		InGame.Instance._pwpAirstrike = (PwpAirstrike)Instantiate(_airstrikePrefab);
	}

	private bool takeTicket(Ticket ticket) {
		// When Take fails, nothing is saved or redrawn.
		if (!Store.Instance.Take(ticket, 1)) {
			return false;
		}
		Store.Instance.Save();
		refreshCounters();
		return true;
	}

	private void refreshCounters() {
		refreshCounter(_extraCatButton, StoreHelper.getExtraCatTicket());
		refreshCounter(_fatButton, StoreHelper.getFatsTicket());
		refreshCounter(_airstrikeButton, StoreHelper.getAirstrikeTicket());
	}

	private void refreshCounter(ButtonCounter counter, Ticket ticket) {
		// A missing ticket shows 0; the quantity is cast to int.
		int quantity = (ticket != null) ? (int)ticket.Quantity : 0;
		counter.Number = quantity;
		// Number only redraws when it changes.
		counter.setText(quantity.ToString());
	}

	private void playClick(Button button) {
		// Plays only when there is a SoundManager and the button has an enabled AudioSource, and
		// plays that source's clip through SoundManager.
		if (GameMain.Instance != null && GameMain.Instance.Sound != null && button.audio != null && button.audio.enabled) {
			GameMain.Instance.Sound.playSound(button.audio.clip, 1, false);
		}
	}
}
