using System.Linq;
using Market;
using UnityEngine;
using Xunit;

public class LevelTests : Play
{
	// Level 1-1 from the main menu, its tutorials closed, then the wait (by default till the first cat is in the slingshot).
	void Level(string wait = "3")
	{
		Run("tap Play", "tap World1", "tap level1", "wait 2");
		for (int i = 0; i < 7; i++) Run("tap 400 240");
		Run("wait " + wait);
	}

	// The camera back on the slingshot, the next cat in it.
	void Recharge() { Run("wait 4", "tap 400 400", "wait 2"); }

	static string Text(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }
	static Obstacle Body(string name) { return GameObject.Find(name).GetComponent<Obstacle>(); }
	static string Counter(string button) { return GameObject.Find(button).GetComponentInChildren<TextMesh>().text; }

	[Fact]
	public void ThrownCatKillsEnemyAndTheScoreRisesWhereItWas()
	{
		Level();
		Vector3 at = GameObject.Find("Enemy2").transform.position;
		Run("drag Slingshot 300 200", "wait 0.8");
		Assert.Null(GameObject.Find("Enemy2"));
		ScoreLabel label = UnityEngine.Object.FindObjectsOfType(typeof(ScoreLabel)).Cast<ScoreLabel>().Single(l => l.GetComponent<TextMesh>().text == "5000");
		float y = label.transform.position.y;
		Assert.Equal(at.x, label.transform.position.x, 3);
		Run("wait 0.3");
		Assert.True(label.transform.position.y > y);
		Run("wait 2");
		Assert.True(InGame.Instance.getScore() >= 5000);
		Assert.Equal(InGame.Instance.getScore().ToString(), Text("Score"));
		Assert.NotNull(GameObject.Find("Enemy1"));
	}

	[Fact]
	public void APullBegunWhileTheCatJumpsInStillHandsItOver()
	{
		Level("2.3");
		Character cat = InGame.Instance.getNextCharacter();
		Assert.Equal(Character.STATE_CHARGINGSLINGSHOT, cat._State);
		Run("drag Slingshot 400 130");
		Assert.NotSame(cat, InGame.Instance.getNextCharacter());
		Recharge();
		Assert.Equal(Character.STATE_WAITINGSLINGSHOT, InGame.Instance.getNextCharacter()._State);
	}

	[Fact]
	public void NoEnemyLeftWinsWithABonusPerUnusedCatAndStars()
	{
		Level();
		Run("drag Slingshot 300 200");
		Recharge();
		Run("drag Slingshot 300 230", "wait 3");
		int before = InGame.Instance.getScore();
		Run("wait 10");
		Assert.Equal(before + 10000, InGame.Instance.getScore());
		Assert.Equal(InGame.Instance.getScore().ToString(), Text("WinScore"));
		Assert.NotNull(GameObject.Find("Star2"));
		Assert.Null(GameObject.Find("Star3"));
		Assert.Contains("scene Level1-2", Run("tap WinNext", "show"));
	}

	[Fact]
	public void NoCatLeftLosesAndTheDestroyerKillsWhatFallsIn()
	{
		Level();
		Character cat = InGame.Instance.getNextCharacter();
		Body("Enemy1").rigidbody2D.velocity = new Vector2(0, -10);
		Run("drag Slingshot 390 200", "wait 2");
		Assert.Null(GameObject.Find("Enemy1"));
		Assert.Equal("5000", Text("Score"));
		Assert.Equal(Character.STATE_DYING, cat._State);
		for (int i = 0; i < 2; i++)
		{
			Recharge();
			Run("drag Slingshot 390 200");
		}
		Run("wait 3");
		Assert.NotNull(GameObject.Find("LosePanel"));
		Assert.Null(GameObject.Find("WinPanel"));
		Assert.Contains("scene MenuLevels", Run("tap LoseLevels", "show"));
	}

	[Fact]
	public void ArmedAirstrikeDropsBombsOntoTheTappedPoint()
	{
		Level();
		Run("tap 400 400", "wait 2", "tap Airstrike");
		Assert.NotNull(InGame.Instance._pwpAirstrike);
		Vector3 target = GameObject.Find("Enemy2").transform.position;
		Run("tap 450 260");
		ClusterBullet[] bombs = UnityEngine.Object.FindObjectsOfType(typeof(ClusterBullet)).Cast<ClusterBullet>().ToArray();
		Assert.Equal(3, bombs.Length);
		Assert.All(bombs, b => Assert.True(b.transform.position.y > target.y && Mathf.Abs(b.transform.position.x - target.x) < 1));
		Run("wait 1.5");
		Assert.Null(GameObject.Find("Enemy2"));
		Assert.Null(InGame.Instance._pwpAirstrike);
		Assert.Equal(4, StoreHelper.getAirstrikeTicket().Quantity);
		Assert.Equal("4", Counter("Airstrike"));
	}

	[Fact]
	public void PowerUpsTakeOneTicketAndDoNothingWithoutOne()
	{
		Level();
		Character next = InGame.Instance.getNextCharacter();
		float mass = next.rigidbody2D.mass, scale = next.transform.localScale.x;
		Run("tap ExtraCat", "tap BiggerCat");
		GameObject extra = GameObject.Find("ExtraCat(Clone)");
		Assert.Equal(GameObject.Find("FatCat").transform.position.x - 1, extra.transform.position.x, 3);
		Assert.Equal(extra.transform.position, InGame.Instance.lastAmmoPosition());
		Assert.Equal(scale * 1.5f, next.transform.localScale.x, 3);
		Assert.Equal(mass * 2, next.rigidbody2D.mass, 3);
		Assert.Equal("4", Counter("ExtraCat"));
		Assert.Equal(4, StoreHelper.getFatsTicket().Quantity);

		Store.Instance.Take(StoreHelper.getExtraCatTicket(), 4);
		Run("tap ExtraCat");
		Assert.Single(GameObject.FindGameObjectsWithTag("Character"), g => g.name == "ExtraCat(Clone)");
	}

	[Fact]
	public void FirstLevelTutorialsShowInTurnAndGiftOnlyOnce()
	{
		Run("tap Play", "tap World1", "tap level1", "wait 2");
		foreach (string t in new[] { "Normal", "GiftPowerupExtraCat", "GiftPowerupAirstrike", "GiftPowerupFat", "PowerupExtraCat", "PowerupAirstrike", "PowerupFat" })
		{
			Assert.NotNull(GameObject.Find("Tutorial" + t));
			Run("tap 400 240");
			Assert.Null(GameObject.Find("Tutorial" + t));
		}
		Assert.Equal("5", Counter("BiggerCat"));
		Run("key escape", "tap Retry", "wait 2");
		Assert.NotNull(GameObject.Find("TutorialNormal"));
		Run("tap 400 240");
		Assert.DoesNotContain("Tutorial", Run("show"));
		Assert.Equal(5, StoreHelper.getExtraCatTicket().Quantity);
	}

	[Fact]
	public void TapSwitchesTheCameraAndPinchZooms()
	{
		Level();
		CameraMotion motion = Camera.main.GetComponent<CameraMotion>();
		Assert.Equal("Slingshot", motion.Target.name);
		Engine.Set(motion, "m_anchor", new Vector3(1, 0.5f, 0));
		Run("tap 400 400");
		Assert.Equal("ObstaclesPosition", motion.Target.name);
		Run("wait 2");
		// The camera settles at the target plus its anchor.
		Assert.Equal(6, Camera.main.transform.position.x, 1);
		Assert.Equal(0.5f, Camera.main.transform.position.y, 1);
		float size = Camera.main.orthographicSize;
		Run("pinch 500 300 100 300");
		Assert.True(Camera.main.orthographicSize < size);
	}

	[Fact]
	public void BackgroundLayersFollowOnlyTheMovesOfTheirTarget()
	{
		Transform target = null, layer = null;
		Engine.Build(() =>
		{
			target = new GameObject("Target").transform;
			target.position = new Vector3(5, 0, 0);
			layer = new GameObject("Layer").transform;
			Background background = new GameObject("Background").AddComponent<Background>();
			background.Target = target;
			Engine.Set(background, "m_layers", new[] { new BackgroundLayer(layer, new Vector3(0.5f, 0.5f, 0)) });
		});
		Run("wait 0.1");
		Assert.Equal(0, layer.position.x);
		target.position = new Vector3(7, 0, 0);
		Run("wait 0.1");
		Assert.Equal(1, layer.position.x, 3);
	}

	[Fact]
	public void HitsCountOnlyAfterTheLevelStartsAndByTheirPower()
	{
		Run("tap Play", "tap World1", "tap level1");
		Obstacle enemy = Body("Enemy1");
		Vector3 start = enemy.transform.position;
		enemy.rigidbody2D.velocity = new Vector2(20, 0);
		Run("wait 0.1");
		Assert.NotNull(GameObject.Find("Crate1"));

		Run("wait 2");
		enemy.rigidbody2D.velocity = new Vector2(2, 0);
		enemy.transform.position = start;
		Run("wait 0.3");
		enemy.rigidbody2D.velocity = Vector2.zero;
		Assert.NotNull(GameObject.Find("Crate1"));
		Assert.NotNull(GameObject.Find("Enemy1"));

		enemy.transform.position = start;
		Run("wait 0.1");
		enemy.rigidbody2D.velocity = new Vector2(20, 0);
		Run("wait 0.1");
		Assert.Null(GameObject.Find("Crate1"));
		Assert.Null(GameObject.Find("Enemy1"));
	}
}
