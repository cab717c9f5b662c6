using UnityEngine;

// The one game object kept across scenes: level selection and progress, and the SoundManager beside it.
public class GameMain : MonoBehaviour {
	private static GameMain _instance = null;
	public static GameMain Instance {
		get { return _instance; }
	}

	[SerializeField]
	private bool _tutorial = true;
	public bool Tutorial {
		get { return _tutorial; }
	}
	[SerializeField]
	private int _worlds = 4;
	[SerializeField]
	private int _levelsPerWorld = 12;

	private int _selectedWorld = 1;
	private int _selectedLevel = 1;

	public SoundManager Sound {
		get { return GetComponent<SoundManager>(); }
	}

	void Awake() {
		if (_instance != null && _instance != this) {
			Destroy(gameObject);
			return;
		}
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	// Name of the scene of a level.
	public static string getLevelSceneName(int world, int level) {
		return "Level" + world + "-" + level;
	}

	public int getSelectedWorld() {
		return _selectedWorld;
	}

	public void gotoWorld(int world) {
		_selectedWorld = world;
		Application.LoadLevel("MenuLevels");
	}

	public void gotoLevel(int world, int level) {
		_selectedWorld = world;
		_selectedLevel = level;
		Application.LoadLevel(getLevelSceneName(world, level));
	}

	public LevelData getLevelData(int world, int level) {
		string key = "level_" + world + "_" + level;
		LevelData ld = new LevelData();
		ld.World = world;
		ld.Level = level;
		ld.BestScore = PlayerPrefs.GetInt(key + "_score", 0);
		ld.Stars = PlayerPrefs.GetInt(key + "_stars", 0);
		// Only the first level is open at first.
		ld.Locked = PlayerPrefs.GetInt(key + "_locked", (world == 1 && level == 1) ? 0 : 1) == 1;
		return ld;
	}

	public LevelData getSelectedLevelData() {
		return getLevelData(_selectedWorld, _selectedLevel);
	}

	// After a world's last level comes the next world's first; null after the very last.
	public LevelData getNextLevelData() {
		int world = _selectedWorld;
		int level = _selectedLevel + 1;
		if (level > _levelsPerWorld) {
			world++;
			level = 1;
		}
		if (world > _worlds) {
			return null;
		}
		return getLevelData(world, level);
	}

	public void saveLevel(LevelData ld) {
		string key = "level_" + ld.World + "_" + ld.Level;
		PlayerPrefs.SetInt(key + "_score", ld.BestScore);
		PlayerPrefs.SetInt(key + "_stars", ld.Stars);
		PlayerPrefs.SetInt(key + "_locked", ld.Locked ? 1 : 0);
	}
}
