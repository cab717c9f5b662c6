using UnityEngine;
using Xunit;

public class ProgressTests : Play
{
	static GameMain G { get { return GameMain.Instance; } }

	string S(params string[] c) { return Run(c).Replace("\r", ""); }

	static void Save(int w, int l, int score, int stars) { G.saveLevel(new LevelData { World = w, Level = l, BestScore = score, Stars = stars, Locked = false }); }

	static void Best(int w, int l, int score, int stars)
	{
		LevelData d = G.getLevelData(w, l);
		Assert.Equal(new[] { score, stars }, new[] { d.BestScore, d.Stars });
	}

	// Plays the commands, kills the enemies and lets the level end.
	void Win(params string[] before)
	{
		Run(before);
		// Killing every enemy lets the level end as a win within the wait.
		foreach (Enemy e in Object.FindObjectsOfType(typeof(Enemy)) as Enemy[]) e.die();
		Run("wait 12");
	}

	[Fact]
	public void LevelSelectShowsSavedProgressOfTheSwipedWorld()
	{
		Save(2, 1, 40000, 3);
		Save(2, 2, 6000, 1);
		// A saved level with no score or stars is still unlocked, so level7 shows a number and no
		// stars.
		Save(2, 7, 0, 0);
		// Restarting on the same folder makes the menus read the saved progress.
		Start(Saves);
		// A right-to-left swipe moves the world page from World1 to World2.
		Assert.Contains("World2Up (400,260)", S("tap Play", "drag 600 240 100 240", "wait 2", "show"));
		// Stars follow the saved counts: three under level1, one under level2; level3 was never
		// saved, so it stays locked.
		Assert.Contains("level1 (200,300)\n  Number(Clone) (200,310) \"1\"\n  Star(Clone) (157,216)\n  Star(Clone) (199,216)\n  Star(Clone) (239,216)\n"
			+ "level2 (400,300)\n  Number(Clone) (400,310) \"2\"\n  Star(Clone) (357,216)\nlevel3 (600,300) \"locked\"", S("tap 400 250", "show"));
		Assert.Equal(2, G.getSelectedWorld());
		// A still tap, even on a locked level, keeps the page; a swipe or Next changes it.
		Assert.Contains("level1 (200,300)", S("tap level3", "wait 2", "show"));
		Assert.Contains("level7 (200,300)\n  Number(Clone) (200,310) \"7\"\nlevel8 (400,300) \"locked\"", S("tap Next", "wait 2", "show"));
		Assert.Contains("level1 (200,300)", S("drag 100 240 600 240", "wait 2", "show"));
		string s = S("key escape", "show");
		Assert.StartsWith("scene MenuWorlds", s);
		Assert.Contains("World2Up (400,260)", s);
		Assert.StartsWith("scene MenuMain", S("key escape", "show"));
	}

	[Fact]
	public void WinSavesBestAndStarsAndOpensTheNextLevel()
	{
		G.gotoLevel(1, 12);
		Win("wait 2");
		Assert.Contains("WinScore (400,360) \"45000\"", Run("show"));
		Best(1, 12, 45000, 3);
		Assert.False(G.getLevelData(2, 1).Locked);
		// Two cats thrown: fewer points and stars, the best stays.
		G.gotoLevel(1, 12);
		// Two throws score below 30000, so the saved 45000 and 3 stars must not be overwritten.
		Win("wait 3.2", "drag Slingshot 300 200", "wait 2.5", "drag Slingshot 300 200");
		Assert.True(InGame.Instance.getScore() < 30000);
		Best(1, 12, 45000, 3);
		Win("tap WinNext", "wait 2");
		Assert.Equal("Level2-1", Application.loadedLevelName);
		Best(2, 1, 45000, 3);
		Assert.False(G.getLevelData(2, 2).Locked);
		Assert.True(G.getLevelData(2, 3).Locked);
		// Level 4-12 has no next level, so WinNext leaves the scene unchanged.
		G.gotoLevel(4, 12);
		Win("wait 2");
		Best(4, 12, 45000, 3);
		Assert.Null(G.getNextLevelData());
		Assert.Contains("scene Level4-12", Run("tap WinNext", "show"));
	}

	[Fact]
	public void PauseMenuButtons()
	{
		G.gotoLevel(2, 3);
		Assert.Contains("PauseMenu (400,240)", Run("wait 2", "key escape", "show"));
		// Pausing stops time; Resume, Retry and Levels must each set it back to 1.
		Assert.Equal(0, Time.timeScale);
		Assert.DoesNotContain("PauseMenu", Run("tap Resume", "show"));
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("StorePanel (400,240)", Run("key escape", "tap PauseBuy", "show"));
		Assert.DoesNotContain("StorePanel", Run("key escape", "show"));
		InGame game = InGame.Instance;
		Run("tap Retry");
		Assert.NotSame(game, InGame.Instance);
		Assert.Equal("Level2-3", Application.loadedLevelName);
		Assert.Equal(1, Time.timeScale);
		Assert.Contains("scene MenuLevels", Run("wait 2", "key escape", "tap Levels", "show"));
		Assert.Equal(2, G.getSelectedWorld());
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void MainMenuSoundStoreAndQuit()
	{
		Assert.Contains("sound off", Run("tap Sound", "show"));
		Assert.True(AudioListener.pause);
		Run("tap Sound");
		Assert.False(AudioListener.pause);
		Assert.Contains("StorePanel", Run("tap Buy", "show"));
		Assert.DoesNotContain("StorePanel", Run("key escape", "show"));
		Assert.False(Engine.QuitRequested);
		Run("key escape");
		Assert.True(Engine.QuitRequested);
	}
}
