// The engine's part: builds the kept objects and every scene, as the scene files would, with blank placeholders for art and sound.
using System;
using System.Collections.Generic;
using Market;
using UnityEngine;

/// <summary>
/// Builds every scene in code. Start registers one builder per scene name and loads the main menu;
/// each builder places its objects and passes the values for their serialized fields to Engine.Set
/// by field name.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// The layer that holds the level's HUD. Level's two cameras split their culling masks on it.
	/// </summary>
	const int UI = 5;
	/// <summary>
	/// Caches clips by name so that every Clip call with the same name returns the same AudioClip,
	/// across all scenes.
	/// </summary>
	static Dictionary<string, AudioClip> s_clips = new Dictionary<string, AudioClip>();

	// Creates the kept objects, registers the scenes and loads the main menu.
	public static void Start(string dataPath)
	{
		Engine.Reset();
		Application.persistentDataPath = dataPath;
		System.IO.Directory.CreateDirectory(dataPath);
		// Kept is passed in as a builder, not called here.
		Engine.Build(Kept);
		Engine.Register("MenuMain", MenuMain);
		Engine.Register("MenuWorlds", MenuWorlds);
		Engine.Register("MenuLevels", MenuLevels);
		// 4 worlds times 12 levels gives 48 level scenes, the same as GameMain's _worlds and
		// _levelsPerWorld defaults.
		for (int w = 1; w <= 4; w++)
			for (int l = 1; l <= 12; l++)
			{
				// Each closure needs its own copies of the loop variables. A for loop shares w and
				// l across iterations, so without the copies every lambda would build Level(5,
				// 13).
				int world = w, level = l;
				// Registers scenes named like "Level2-7", the names GameMain.gotoLevel later
				// loads.
				Engine.Register(GameMain.getLevelSceneName(w, l), () => Level(world, level));
			}
		Application.LoadLevel("MenuMain");
		Engine.Frame();
	}

	static void Kept()
	{
		// GameMain and SoundManager share one object because GameMain.Sound looks up the
		// SoundManager with GetComponent on its own object.
		GameObject main = new GameObject("GameMain", typeof(SoundManager), typeof(GameMain));
		Engine.Set(main.GetComponent<SoundManager>(), "_audioChannelsSize", 2);

		Store store = new GameObject("Store").AddComponent<Store>();
		Engine.Set(store, "m_filePath", "store.json");
		Engine.Set(store, "m_key", "cat-slingshot");
		Engine.Set(store, "m_currencies", new Currency[] { new Currency("coins", 0, "Coins") });
		// There are three tickets, the same ones InGameGUI fetches through StoreHelper's getters
		// for its counter buttons.
		Engine.Set(store, "m_items", new Ticket[] {
			new Ticket(StoreHelper.TICKETID_EXTRACAT, StoreHelper.TICKETID_EXTRACAT, "Extra cat", "One more cat", 1),
			new Ticket(StoreHelper.TICKETID_FATS, StoreHelper.TICKETID_FATS, "Bigger cat", "A bigger, heavier cat", 1),
			new Ticket(StoreHelper.TICKETID_AIRSTRIKE, StoreHelper.TICKETID_AIRSTRIKE, "Airstrike", "Bombs from above", 1) });

		GameObject fps = new GameObject("FPS", typeof(GUIText), typeof(FPSDisplay));
		// A GUIText position is a fraction of the screen. Player.OnScreen multiplies it by the
		// screen size, so on an 800×600 screen this prints at (16,570).
		fps.transform.position = new Vector3(0.02f, 0.95f, 0);
	}

	// ---- helpers ----

	static GameObject Obj(GameObject parent, string name, float x, float y, params Type[] types)
	{
		// The layer is copied from the parent when the object is made, so a parent's layer must be
		// set before its children are built.
		GameObject go = new GameObject(name, types);
		if (parent != null)
		{
			go.layer = parent.layer;
			go.transform.parent = parent.transform;
		}
		// This is set after parenting, so x and y are relative to the parent, or world coordinates
		// when there is no parent; z is always 0.
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}

	static GameObject Art(GameObject parent, string name, float x, float y, float w, float h)
	{
		GameObject go = Obj(parent, name, x, y, typeof(SpriteRenderer));
		// The sprite size is the world size times 100, so 1.2×0.6 gives 120×60.
		go.GetComponent<SpriteRenderer>().sprite = new Sprite(name, w * 100, h * 100);
		return go;
	}

	static TextMesh Text(GameObject parent, string name, float x, float y, string text)
	{
		TextMesh mesh = Obj(parent, name, x, y, typeof(TextMesh)).GetComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}

	static AudioClip Clip(string name)
	{
		if (!s_clips.ContainsKey(name)) s_clips[name] = new AudioClip(name);
		return s_clips[name];
	}

	static T Prefab<T>(T component) where T : Component
	{
		// Returns the same component it was given, so calls can chain, as in
		// Prefab(Btn<...>(...)).
		Engine.Prefab(component.gameObject);
		return component;
	}

	static Camera MainCamera(float x, float y)
	{
		GameObject go = Obj(null, "Main Camera", x, y, typeof(Camera));
		go.tag = "MainCamera";
		// Obj left z at 0; the camera is moved back to z −10 so that it sits in front of objects
		// placed at z 0.
		go.transform.position = new Vector3(x, y, -10);
		Camera cam = go.GetComponent<Camera>();
		cam.orthographicSize = 2.4f;
		return cam;
	}

	// A button with a collider, a click sound and the parts its class asks for.
	static T Btn<T>(GameObject parent, string name, float x, float y, float w = 1.2f, float h = 0.6f) where T : Button
	{
		// The collider gets the button's w×h size. The "click" clip on the AudioSource is what
		// InGameGUI.playClick plays.
		GameObject go = Obj(parent, name, x, y, typeof(BoxCollider2D), typeof(AudioSource));
		go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		go.audio.clip = Clip("click");
		if (typeof(ButtonExtended).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(ButtonCounter))
		{
			GameObject normal = Art(go, name + "Up", 0, 0, w, h), pressed = Art(go, name + "Down", 0, 0, w, h);
			T b = go.AddComponent<T>();
			if (b is ButtonCounter)
			{
				// The counter template has no parent, so it takes the button's layer by hand and
				// is then turned into a prefab.
				GameObject counter = Obj(null, "Counter", 0, 0, typeof(TextMesh));
				counter.layer = go.layer;
				// ButtonCounter gets the SpriteRenderer components, while the other branch passes
				// the GameObjects themselves.
				Engine.Set(b, "NormalPrefab", normal.GetComponent<SpriteRenderer>());
				Engine.Set(b, "PressedPrefab", pressed.GetComponent<SpriteRenderer>());
				Engine.Set(b, "CounterPrefab", Engine.Prefab(counter));
				return b;
			}
			Engine.Set(b, "m_normal", normal);
			Engine.Set(b, "m_pressedd", pressed);
			// A ButtonSwitch also gets "OffUp" and "OffDown" art, four child sprites in all.
			if (b is ButtonSwitch)
			{
				Engine.Set(b, "_normalOff", Art(go, name + "OffUp", 0, 0, w, h));
				Engine.Set(b, "_presseddOff", Art(go, name + "OffDown", 0, 0, w, h));
			}
			return b;
		}
		go.AddComponent<SpriteRenderer>().sprite = new Sprite(name, w * 100, h * 100);
		return go.AddComponent<T>();
	}

	// The store's panel, closed, with its six buttons.
	static void StorePanel(StoreGUIHandler handler, GameObject parent, float x, float y)
	{
		GameObject panel = Art(parent, "StorePanel", x, y, 6, 3);
		// Only z changes, to −4; x and y stay where Obj put them.
		panel.transform.position = new Vector3(panel.transform.position.x, panel.transform.position.y, -4);
		string[] names = { "BuyExtraCat", "BuyAirstrike", "BuyBiggerCat", "FreeExtraCat", "FreeAirstrike", "FreeBiggerCat" };
		string[] fields = { "_pwExtraCatButton", "_pwAirstrikeButton", "_pwFatsButton", "_pwFreeExtraCatButton", "_pwFreeAirstrikeButton", "_pwFreeFatsButton" };
		// i % 3 − 1 gives −1, 0, 1, so the columns sit at x −2, 0 and 2. The three Buy buttons (i
		// < 3) go in the row at y 0.6, and the three Free buttons go at −0.6.
		for (int i = 0; i < 6; i++)
			Engine.Set(handler, fields[i], Btn<Button>(panel, names[i], (i % 3 - 1) * 2f, i < 3 ? 0.6f : -0.6f, 1.6f, 0.8f));
		Engine.Set(handler, "_storeGUI", panel);
		// The panel is deactivated only after its buttons are built and handed to the handler.
		panel.SetActive(false);
	}

	// ---- menus ----

	static void MenuMain()
	{
		MainCamera(0, 0);
		GameObject menu = Obj(null, "Menu", 0, 0, typeof(MenuMain), typeof(StoreGUIHandler));
		GameObject title = Text(null, "Title", 0, 1.6f, "CAT SLINGSHOT").gameObject;
		// The title gets a TextOutlineScript. Player.ShowTree skips an "outline" child under such
		// a parent, so the listing does not print the title twice.
		title.AddComponent<TextOutlineScript>();
		Engine.Set(menu.GetComponent<MenuMain>(), "m_play", Btn<Button>(null, "Play", 0, 0.2f, 2, 0.8f));
		Engine.Set(menu.GetComponent<MenuMain>(), "m_buy", Btn<Button>(null, "Buy", -3, -1.8f));
		Engine.Set(menu.GetComponent<MenuMain>(), "_soundButton", Btn<ButtonSwitch>(null, "Sound", 3, -1.8f));
		StorePanel(menu.GetComponent<StoreGUIHandler>(), null, 0, 0);
	}

	static void MenuWorlds()
	{
		MainCamera(0, 0);
		GameObject menu = Obj(null, "Menu", 0, 0, typeof(MenuWorld), typeof(StoreGUIHandler));
		InertialDrag drag = Obj(null, "Worlds", 0, 0, typeof(InertialDrag)).GetComponent<InertialDrag>();
		for (int i = 1; i <= 4; i++)
		{
			// The world buttons are 8 apart (x 0, 8, 16, 24), the same step as _spaceBetweenPages
			// below.
			ButtonExtended world = Btn<ButtonExtended>(drag.gameObject, "World" + i, (i - 1) * 8, 0.2f, 3, 2);
			Art(world.gameObject, "World" + i + "Icon", 0, 0, 1.5f, 1.5f).AddComponent<ObjectScaler>();
			// Fills the fields m_world1 to m_world4.
			Engine.Set(drag, "m_world" + i, world);
		}
		Engine.Set(drag, "_withLimits", true);
		Engine.Set(drag, "_spaceBetweenPages", 8f);
		MenuWorld mw = menu.GetComponent<MenuWorld>();
		Engine.Set(mw, "m_buy", Btn<Button>(null, "Buy", -3, -1.8f));
		Engine.Set(mw, "_soundButton", Btn<ButtonSwitch>(null, "Sound", 3, -1.8f));
		Engine.Set(mw, "_backButton", Btn<Button>(null, "Back", -3.3f, 1.9f));
		Engine.Set(mw, "_worldsScroll", drag);
		StorePanel(menu.GetComponent<StoreGUIHandler>(), null, 0, 0);
	}

	static void MenuLevels()
	{
		MainCamera(0, 0);
		InertialDragLevels levels = Obj(null, "Levels", 0, 0, typeof(InertialDragLevels)).GetComponent<InertialDragLevels>();
		// One star template and one number template are shared by all four level-button templates.
		GameObject star = Engine.Prefab(Art(null, "Star", 0, 0, 0.3f, 0.3f));
		GameObject number = Engine.Prefab(Text(null, "Number", 0, 0, "").gameObject);
		GameObject[] prefabs = new GameObject[5];
		// prefabs[0..3] are one level button per world, named World1Level to World4Level;
		// prefabs[4] is the "locked" text.
		for (int w = 0; w < 4; w++)
		{
			ButtonLevel button = Prefab(Btn<ButtonLevel>(null, "World" + (w + 1) + "Level", 0, 0, 1.2f, 1.2f));
			Engine.Set(button, "StarPrefab", star);
			Engine.Set(button, "TextPrefab", number);
			prefabs[w] = button.gameObject;
		}
		prefabs[4] = Engine.Prefab(Text(null, "Locked", 0, 0, "locked").gameObject);
		Engine.Set(levels, "Pages", 2);
		Engine.Set(levels, "SpaceBetweenPages", 8f);
		// 3 × 2 per page times 2 Pages gives 12 slots, the number of levels registered per world.
		Engine.Set(levels, "MaxLevelsX_PerPage", 3f);
		Engine.Set(levels, "MaxLevelsY_PerPage", 2f);
		Engine.Set(levels, "SpaceBetweenX", 2f);
		Engine.Set(levels, "SpaceBetweenY", 1.6f);
		Engine.Set(levels, "OffsetPositionX", -2f);
		Engine.Set(levels, "OffsetPositionY", 0.6f);
		Engine.Set(levels, "Star", star);
		Engine.Set(levels, "LevelsPrefab", prefabs);
		Engine.Set(levels, "FontSelected", new Font("default"));
		Engine.Set(levels, "_nextPageButton", Btn<Button>(null, "Next", 3.4f, -1.9f));
		Engine.Set(levels, "_previousPageButton", Btn<Button>(null, "Previous", -3.4f, -1.9f));
		Engine.Set(levels, "_backButton", Btn<Button>(null, "Back", -3.3f, 1.9f));
	}

	// ---- a level ----

	static Character Cat(string name, float x, float y, Type type, bool prefab)
	{
		// Gives every cat a circle collider of radius 0.3, a 60×60 sprite and the tag "Character".
		GameObject go = Obj(null, name, x, y, typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Animator), typeof(AudioSource), typeof(SpriteRenderer));
		go.tag = "Character";
		go.GetComponent<CircleCollider2D>().radius = 0.3f;
		go.GetComponent<SpriteRenderer>().sprite = new Sprite(name, 60, 60);
		// Kinematic, so gravity and forces do not move the cat while it waits.
		go.rigidbody2D.isKinematic = true;
		// The type passed in must be Character or a subclass (Character, CharacterFat,
		// ClusterBullet are used); anything else throws InvalidCastException.
		Character c = (Character)go.AddComponent(type);
		Engine.Set(c, "_sndThrowingFromSlingshot", Clip("throw"));
		Engine.Set(c, "_sndFlying", Clip("fly"));
		Engine.Set(c, "_sndHit", Clip("hit"));
		Engine.Set(c, "_sndDead", Clip("dead"));
		Engine.Set(c, "_idleAnimCount", 2);
		Engine.Set(c, "_idleAnimMin", 2f);
		Engine.Set(c, "_idleAnimMax", 4f);
		Engine.Set(c, "_idleSounds", new AudioClip[] { Clip("meow"), Clip("purr") });
		// The same builder makes scene cats (false) and templates such as ExtraCat and Bomb in Hud
		// (true).
		if (prefab) Engine.Prefab(go);
		return c;
	}

	static CharacterArms Arms()
	{
		GameObject root = Obj(null, "Arms", 0, 0, typeof(CharacterArms));
		CharacterArms arms = root.GetComponent<CharacterArms>();
		GameObject unions = Obj(root, "Unions", 0, 0);
		Engine.Set(arms, "_unions", unions.transform);
		string[] sides = { "left", "right" };
		for (int i = 0; i < 2; i++)
		{
			// Makes field names from the lower-case side ("_leftShoulder") and object names from
			// the capitalised side ("LeftShoulder").
			string side = sides[i], Side = i == 0 ? "Left" : "Right";
			float dx = i == 0 ? -0.15f : 0.15f;
			Engine.Set(arms, "_" + side + "Shoulder", Obj(unions, Side + "Shoulder", dx, 0.1f).transform);
			Engine.Set(arms, "_" + side + "Hip", Obj(unions, Side + "Hip", dx, -0.2f).transform);
			// Hands sit 0.4 to the right of each side's x, so the left hand is at 0.25 and the
			// right hand at 0.55.
			Engine.Set(arms, "_" + side + "Hand", Art(root, Side + "Hand", dx + 0.4f, 0.2f, 0.1f, 0.1f).GetComponent<SpriteRenderer>());
			Engine.Set(arms, "_" + side + "Foot", Art(root, Side + "Foot", dx, -0.6f, 0.1f, 0.1f).GetComponent<SpriteRenderer>());
			Engine.Set(arms, "_" + side + "Arm", Art(root, Side + "Arm", dx, 0, 0.4f, 0.08f).GetComponent<SpriteRenderer>());
			Engine.Set(arms, "_" + side + "Leg", Art(root, Side + "Leg", dx, -0.4f, 0.4f, 0.08f).GetComponent<SpriteRenderer>());
		}
		return Prefab(arms);
	}

	static GameObject Body<T>(string name, string tag, float x, float y, float w, float h, int score) where T : Obstacle
	{
		// The check is exact type equality, so only Enemy gets a circle, of radius w/2. Other
		// obstacle types get a w×h box.
		Type shape = typeof(T) == typeof(Enemy) ? typeof(CircleCollider2D) : typeof(BoxCollider2D);
		GameObject go = Obj(null, name, x, y, shape, typeof(Rigidbody2D), typeof(SpriteRenderer));
		go.tag = tag;
		if (go.GetComponent<CircleCollider2D>() != null) go.GetComponent<CircleCollider2D>().radius = w / 2;
		else go.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
		go.GetComponent<SpriteRenderer>().sprite = new Sprite(name, w * 100, h * 100);
		// With gravity scale 0, the enemies and crates do not fall under gravity.
		go.rigidbody2D.gravityScale = 0;
		Engine.Set(go.AddComponent<T>(), "_score", score);
		return go;
	}

	static void Level(int world, int level)
	{
		// The level, seen by the main camera.
		Camera cam = MainCamera(0, 0);
		// The main camera draws everything except the UI layer. The GUI camera, at depth 1, draws
		// only that layer, so Player.OnScreen maps HUD objects through the GUI camera and
		// everything else through this one.
		cam.cullingMask = ~(1 << UI);
		CameraMotion motion = cam.gameObject.AddComponent<CameraMotion>();
		// These are the corners of the area given to CameraMotion: (−8,−3) bottom-left and (12,4)
		// top-right.
		GameObject bl = Obj(null, "BorderBottomLeft", -8, -3), tr = Obj(null, "BorderTopRight", 12, 4);
		Engine.Set(motion, "m_move", true);
		Engine.Set(motion, "m_blBorder", bl.transform);
		Engine.Set(motion, "m_trBorder", tr.transform);
		Engine.Set(motion, "m_freezeZ", true);
		Engine.Set(motion, "m_touchEnabled", true);
		Engine.Set(motion, "m_touchSensitivity", 1f);
		Engine.Set(motion, "m_zoom", true);
		Engine.Set(motion, "m_minZoom", 1.5f);
		Engine.Set(motion, "m_maxZoom", 3.5f);
		Engine.Set(motion, "m_zoomSensibility", 0.5f);
		Engine.Set(motion, "m_trackSpeed", 3f);
		Engine.Set(motion, "m_inertiaPower", 30f);
		Background background = cam.gameObject.AddComponent<Background>();
		Engine.Set(background, "m_layers", new BackgroundLayer[] {
			new BackgroundLayer(Art(null, "Sky", 2, 0, 24, 8).transform, new Vector3(0.9f, 0.9f, 0)),
			new BackgroundLayer(Art(null, "Hills", 2, -1.5f, 24, 2).transform, new Vector3(0.5f, 0.5f, 0)) });

		// The HUD, seen by the GUI camera, far from the level.
		GameObject guiCam = Obj(null, "GUI Camera", 100, 100, typeof(Camera));
		// Obj set the local position with z 0; the camera is then moved to z −10.
		guiCam.transform.position = new Vector3(100, 100, -10);
		guiCam.GetComponent<Camera>().depth = 1;
		guiCam.GetComponent<Camera>().cullingMask = 1 << UI;

		GameObject slingshot = Obj(null, "Slingshot", -4, -1, typeof(CircleCollider2D), typeof(Slingshot), typeof(SpriteRenderer));
		slingshot.tag = "Slingshot";
		slingshot.layer = 9;
		slingshot.GetComponent<CircleCollider2D>().radius = 0.6f;
		// The slingshot's 0.6-radius collider is a trigger, so it does not push other bodies.
		slingshot.GetComponent<CircleCollider2D>().isTrigger = true;
		slingshot.GetComponent<SpriteRenderer>().sprite = new Sprite("Slingshot", 60, 120);
		Slingshot sling = slingshot.GetComponent<Slingshot>();
		// CharacterPlace sits 0.5 above the slingshot, at (−4, −0.5).
		Engine.Set(sling, "_characterPlace", Obj(slingshot, "CharacterPlace", 0, 0.5f).transform);
		Engine.Set(sling, "_streght", 600f);
		Engine.Set(sling, "_dragSound", Clip("stretch"));
		GameObject slingBase = Art(null, "SlingshotBase", -4, -2, 0.3f, 0.8f);
		slingBase.layer = 8;
		slingBase.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.8f);

		Character first = Cat("Cat", -5, -1.9f, typeof(Character), false);
		Engine.Set(first, "_prefabArms", Arms());
		// In list order the cats are at x −6.6, −5.8 and −5, each closer to the slingshot at −4.
		// Only the last one, "Cat", has _prefabArms.
		List<Character> cats = new List<Character> { Cat("FatCat", -6.6f, -1.9f, typeof(CharacterFat), false), Cat("Cat2", -5.8f, -1.9f, typeof(Character), false), first };

		for (int i = 0; i < 3; i++)
			Body<Enemy>("Enemy" + (i + 1), "Enemy", 4 + i * 1.5f, i == 1 ? 0.2f : -1.6f, 0.7f, 0.7f, 5000);
		Body<Obstacle>("Crate1", "Obstacle", 4.75f, -1.5f, 0.3f, 1.2f, 500);
		Body<Obstacle>("Crate2", "Obstacle", 5.5f, -0.7f, 1.4f, 0.3f, 500);

		// A 40-wide trigger at y −4, below the bottom border at −3 and spanning x −18 to 22.
		GameObject destroyer = Obj(null, "Destroyer", 2, -4, typeof(BoxCollider2D), typeof(Destroyer));
		destroyer.GetComponent<BoxCollider2D>().size = new Vector2(40, 1);
		destroyer.GetComponent<BoxCollider2D>().isTrigger = true;

		ShotPath path = Obj(null, "ShotPath", 0, 0, typeof(ShotPath)).GetComponent<ShotPath>();
		Engine.Set(path, "_pathSprite", Engine.Prefab(Art(null, "PathDot", 0, 0, 0.1f, 0.1f)).GetComponent<SpriteRenderer>());
		Engine.Set(path, "_distanceBetweenSprites", 0.5f);

		TextMesh labelText = Text(null, "ScoreLabel", 0, 0, "");
		// The score label template uses its own TextMesh as _text.
		ScoreLabel label = Prefab(labelText.gameObject.AddComponent<ScoreLabel>());
		Engine.Set(label, "_text", labelText);
		Engine.Set(label, "_dtToEliminate", 1.5f);

		InGame game = Obj(null, "InGame", 0, 0, typeof(InGame)).GetComponent<InGame>();
		Engine.Set(game, "_cameraMain", motion);
		Engine.Set(game, "_targetScore1Star", 5000);
		Engine.Set(game, "_targetScore2Star", 15000);
		Engine.Set(game, "_targetScore3Star", 30000);
		Engine.Set(game, "_ammunitions", cats);
		Engine.Set(game, "_shotPathPrefab", path);
		Engine.Set(game, "_slingshot", sling);
		Engine.Set(game, "_obstaclesPosition", Obj(null, "ObstaclesPosition", 5, 0).transform);
		Engine.Set(game, "_prefabScoreLabel", label);
		Engine.Set(game, "_BGM", Clip("level-music"));
		Engine.Set(game, "_sndLevelWin", Clip("win"));
		Engine.Set(game, "_sndLevelLose", Clip("lose"));

		Hud(world, level);
	}

	static void Hud(int world, int level)
	{
		// The HUD sits at (100,100), where only the GUI camera looks. Its layer is set before any
		// child is built, so every child made with Obj gets the UI layer; templates built with a
		// null parent do not.
		GameObject hud = Obj(null, "HUD", 100, 100, typeof(InGameGUI), typeof(TutorialGUIHandler), typeof(StoreGUIHandler));
		hud.layer = UI;
		InGameGUI gui = hud.GetComponent<InGameGUI>();
		Engine.Set(gui, "_scoreText", Text(hud, "Score", 3, 2, "0"));

		// Tutorials: the first level shows the normal one, the gifts and the power-ups.
		TutorialGUIHandler tutorials = hud.GetComponent<TutorialGUIHandler>();
		GameObject tutorialGUI = Obj(hud, "Tutorials", 0, 0);
		string[] kinds = { "Normal", "Fat", "Cluster", "Kamikaze", "Samurai", "Zoom", "GiftPowerupExtraCat", "GiftPowerupAirstrike", "GiftPowerupFat", "PowerupExtraCat", "PowerupAirstrike", "PowerupFat" };
		string[] texts = { "Drag the cat back and let go!", "Fat cats hit harder", "This cat splits in the air", "This cat explodes", "This cat cuts through",
			"Pinch to zoom", "A gift: 4 extra cats!", "A gift: 4 airstrikes!", "A gift: 4 bigger cats!",
			"Tap to add one more cat", "Tap, then tap where the bombs fall", "Tap to make the next cat bigger" };
		for (int i = 0; i < kinds.Length; i++)
		{
			// Makes the field name from the kind, for example "GiftPowerupExtraCat" gives
			// "_giftPowerupExtraCatButton".
			string field = "_" + char.ToLower(kinds[i][0]) + kinds[i].Substring(1) + "Button";
			Button b = Btn<Button>(tutorialGUI, "Tutorial" + kinds[i], 0, 0, 7, 4);
			b.transform.position = b.transform.position + new Vector3(0, 0, -3);
			Text(b.gameObject, "Text", 0, 0, texts[i]);
			b.gameObject.SetActive(false);
			Engine.Set(tutorials, field, b);
		}
		Engine.Set(tutorials, "_tutorialGUI", tutorialGUI);
		// The tutorial flags are true only in level 1-1.
		bool first = world == 1 && level == 1;
		foreach (string flag in new[] { "ShowsNormalCatTutorial", "ShowsGiftPowerupExtraCat", "ShowsGiftPowerupAirstrike", "ShowsGiftPowerupFat",
			"ShowsPowerupExtraCatTutorial", "ShowsPowerupAirstrikeTutorial", "ShowsPowerupFatTutorial" })
			Engine.Set(tutorials, flag, first);
		Engine.Set(gui, "_tutorialGUIHandler", tutorials);

		// Pause menu.
		GameObject pause = Art(hud, "PauseMenu", 0, 0, 3, 3.4f);
		// MenuPause sits on the pause panel art itself, the object InGameGUI hides and shows.
		MenuPause menuPause = pause.AddComponent<MenuPause>();
		Engine.Set(menuPause, "m_play", Btn<Button>(pause, "Resume", 0, 1.1f));
		Engine.Set(menuPause, "m_buy", Btn<Button>(pause, "PauseBuy", 0, 0.4f));
		Engine.Set(menuPause, "m_levels", Btn<Button>(pause, "Levels", 0, -0.3f));
		Engine.Set(menuPause, "m_retry", Btn<Button>(pause, "Retry", 0, -1f));
		Engine.Set(gui, "_menuPause", menuPause);

		// Win and lose panels.
		GameObject win = Art(hud, "WinPanel", 0, 0, 5, 3.6f);
		Engine.Set(gui, "_winPanel", win);
		Engine.Set(gui, "_winScoreText", Text(win, "WinScore", 0, 1.2f, ""));
		// InGameGUI.WinGame shows the first N of these three stars.
		Engine.Set(gui, "_winStars", new GameObject[] { Art(win, "Star1", -0.6f, 0.4f, 0.4f, 0.4f), Art(win, "Star2", 0, 0.4f, 0.4f, 0.4f), Art(win, "Star3", 0.6f, 0.4f, 0.4f, 0.4f) });
		Engine.Set(gui, "_winRetryButton", Btn<Button>(win, "WinRetry", -1.4f, -1));
		Engine.Set(gui, "_winLevelsButton", Btn<Button>(win, "WinLevels", 0, -1));
		Engine.Set(gui, "_winNextButton", Btn<Button>(win, "WinNext", 1.4f, -1));
		GameObject lose = Art(hud, "LosePanel", 0, 0, 5, 3.6f);
		Engine.Set(gui, "_losePanel", lose);
		Engine.Set(gui, "_loseRetryButton", Btn<Button>(lose, "LoseRetry", -0.8f, -1));
		Engine.Set(gui, "_loseLevelsButton", Btn<Button>(lose, "LoseLevels", 0.8f, -1));

		// Power-ups.
		Engine.Set(gui, "_extraCatButton", Btn<ButtonCounter>(hud, "ExtraCat", -3.4f, -1.8f, 0.8f, 0.8f));
		Engine.Set(gui, "_fatButton", Btn<ButtonCounter>(hud, "BiggerCat", -2.4f, -1.8f, 0.8f, 0.8f));
		Engine.Set(gui, "_airstrikeButton", Btn<ButtonCounter>(hud, "Airstrike", -1.4f, -1.8f, 0.8f, 0.8f));
		Engine.Set(gui, "_extraCatPrefab", Cat("ExtraCat", 0, 0, typeof(Character), true));
		ClusterBullet bomb = (ClusterBullet)Cat("Bomb", 0, 0, typeof(ClusterBullet), true);
		// Bomb is a ClusterBullet built through Cat. It then gets a smaller collider, a
		// non-kinematic body so that it can fall, and no idle animations.
		bomb.GetComponent<CircleCollider2D>().radius = 0.2f;
		bomb.rigidbody2D.isKinematic = false;
		Engine.Set(bomb, "_idleAnimCount", 0);
		// The airstrike template points at the Bomb template. InGameGUI instantiates the airstrike
		// when its button is pressed.
		PwpAirstrike airstrike = Prefab(Obj(null, "Airstrike", 0, 0, typeof(PwpAirstrike)).GetComponent<PwpAirstrike>());
		Engine.Set(airstrike, "_bombPrefab", bomb);
		Engine.Set(gui, "_airstrikePrefab", airstrike);

		// The panel's parent is the HUD, so it inherits the UI layer and is drawn by the GUI
		// camera.
		StorePanel(hud.GetComponent<StoreGUIHandler>(), hud, 0, 0);
	}
}
