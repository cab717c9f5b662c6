// Plays typed commands as touches, keys and frames, and shows what is on the screen.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Player
{
	const int Steps = 10;

	// Runs one command; returns false for a line it does not know.
	public static bool Run(string line, TextWriter output)
	{
		// Splits on spaces and drops empty entries, so "tap   Play" still gives two words.
		string[] w = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// A blank line counts as known; it runs no frames and prints nothing.
		if (w.Length == 0) return true;
		Vector2 from, to;
		// The key joins the command and its word count: "tap Play" becomes "tap/2", and "tap 10
		// 20" becomes "tap/3". Any other count falls to default and returns false.
		switch (w[0] + "/" + w.Length)
		{
			case "tap/2":
			case "tap/3":
				// A single argument is an object name. ScreenOf throws ArgumentException when
				// nothing by that name is on the screen.
				from = w.Length == 2 ? ScreenOf(w[1]) : Point(w[1], w[2]);
				Touches(Finger(0, from, TouchPhase.Began));
				Touches(Finger(0, from, TouchPhase.Ended));
				break;
			case "drag/4":
			case "drag/5":
				from = w.Length == 4 ? ScreenOf(w[1]) : Point(w[1], w[2]);
				to = w.Length == 4 ? Point(w[2], w[3]) : Point(w[3], w[4]);
				Touches(Finger(0, from, TouchPhase.Began));
				// i runs from 1 to Steps, so the first Moved is a tenth of the way along and the
				// last lands exactly on the target. From (0,0) to (100,0) the finger goes 10, 20,
				// …, 100.
				for (int i = 1; i <= Steps; i++) Touches(Finger(0, Vector2.Lerp(from, to, i / (float)Steps), TouchPhase.Moved));
				Touches(Finger(0, to, TouchPhase.Stationary));
				Touches(Finger(0, to, TouchPhase.Stationary));
				Touches(Finger(0, to, TouchPhase.Ended));
				break;
			case "pinch/5":
				Vector2 center = Point(w[1], w[2]);
				float a = Number(w[3]), b = Number(w[4]);
				// i runs from 0 to 11. i 0 is Began, i 1 to 10 are Moved, and i 11 is Ended.
				// Mathf.Lerp clamps t = 1.1 to 1, so Ended is at distance b.
				for (int i = 0; i <= Steps + 1; i++)
				{
					// d is half the spacing, and the two fingers sit ±d around the centre. With a
					// 100 and b 300, each finger starts 50 out and ends 150 out.
					float d = Mathf.Lerp(a, b, i / (float)Steps) / 2;
					TouchPhase phase = i == 0 ? TouchPhase.Began : i > Steps ? TouchPhase.Ended : TouchPhase.Moved;
					Touches(Finger(0, center - new Vector2(d, 0), phase), Finger(1, center + new Vector2(d, 0), phase));
				}
				break;
			case "key/2":
				if (w[1] != "escape") return false;
				Engine.PressKey(KeyCode.Escape);
				// Sends an empty touch list, which still runs one frame.
				Touches();
				break;
			case "wait/2":
				// Converts seconds to frames at 60 per second, truncated: "wait 0.5" runs 30
				// frames and "wait 0.01" runs none.
				Frames((int)(Number(w[1]) * 60));
				break;
			case "show/1":
				Show(output);
				// Returns early, so show runs no frames, unlike the other commands.
				return true;
			default:
				return false;
		}
		// Each input command is followed by 6 more frames, which stop early if a quit is
		// requested.
		Frames(6);
		return true;
	}

	static float Number(string s)
	{
		float f;
		// Uses the invariant culture so that "1.5" parses whatever the locale. The
		// ArgumentException reaches Program's input loop, which prints its message.
		if (!float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) throw new ArgumentException(s + " is not a number");
		return f;
	}
	static Vector2 Point(string x, string y) { return new Vector2(Number(x), Number(y)); }
	static Touch Finger(int id, Vector2 at, TouchPhase phase) { return new Touch(id, at, phase); }

	static void Touches(params Touch[] touches)
	{
		// Once a quit is requested, the touches are neither set nor played.
		if (Engine.QuitRequested) return;
		Engine.SetTouches(touches);
		Engine.Frame();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n && !Engine.QuitRequested; i++) Engine.Frame();
	}

	// Where an object is on the screen, through the camera that draws its layer.
	static bool OnScreen(GameObject go, out Vector3 screen)
	{
		screen = Vector3.zero;
		if (go.GetComponent<GUIText>() != null)
		{
			// A GUIText position is taken as a screen fraction and returns true without a bounds
			// check.
			screen = new Vector3(go.transform.position.x * Screen.width, go.transform.position.y * Screen.height, 0);
			return true;
		}
		// Picks the deepest camera whose culling mask includes the object's layer. In a level, HUD
		// objects on layer 5 map through the GUI camera and the rest through the main camera.
		Camera cam = Camera.allCameras.OrderByDescending(c => c.depth).FirstOrDefault(c => (c.cullingMask & (1 << go.layer)) != 0);
		if (cam == null) return false;
		screen = cam.WorldToScreenPoint(go.transform.position);
		// The bounds are inclusive: a point exactly on the screen edge counts as on screen.
		return screen.x >= 0 && screen.x <= Screen.width && screen.y >= 0 && screen.y <= Screen.height;
	}

	static Vector2 ScreenOf(string name)
	{
		Vector3 screen = Vector3.zero;
		// OnScreen overwrites screen at each object it checks. Any stops at the first match, so
		// screen holds that object's point.
		if (!Engine.Objects.Any(g => g.name == name && g.activeInHierarchy && OnScreen(g, out screen)))
			throw new ArgumentException("nothing named " + name + " is on the screen");
		return screen;
	}

	static string Shown(GameObject go)
	{
		TextMesh text = go.GetComponent<TextMesh>();
		GUIText gui = go.GetComponent<GUIText>();
		SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
		// A TextMesh counts only with non-empty text and an enabled Renderer on the same object.
		if (text != null && text.text != "" && text.GetComponent<Renderer>().enabled) return " \"" + text.text + "\"";
		if (gui != null && gui.enabled && gui.text != "") return " \"" + gui.text + "\"";
		// Returns an empty string for a visible sprite that has no text, and null when the object
		// shows nothing.
		return sprite != null && sprite.enabled && sprite.sprite != null && sprite.color.a > 0 ? "" : null;
	}

	// The scene's name, each active object that shows something on the screen, then the sounds playing.
	public static void Show(TextWriter output)
	{
		output.WriteLine("scene " + Application.loadedLevelName);
		// Walks each root object; ShowTree descends through the children.
		foreach (GameObject go in Engine.Objects.Where(g => g.transform.parent == null)) ShowTree(go, 0, output);
		// Lists each clip name once, taken from the enabled, playing AudioSources on active
		// objects.
		string[] sounds = Engine.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<AudioSource>())
			.Where(s => s.enabled && s.isPlaying).Select(s => s.clip.name).Distinct().ToArray();
		// A paused AudioListener prints "sound off" instead of the list.
		output.WriteLine(AudioListener.pause ? "sound off" : "sounds: " + string.Join(", ", sounds));
	}

	static void ShowTree(GameObject go, int depth, TextWriter output)
	{
		// Drops an inactive object with its whole subtree, and the "outline" child of a
		// TextOutlineScript parent.
		if (!go.activeInHierarchy || go.transform.parent != null && go.name == "outline" && go.transform.parent.GetComponent<TextOutlineScript>() != null) return;
		Vector3 screen;
		string shown = Shown(go);
		// An object that shows nothing is not printed and does not add indentation, so its visible
		// children print at its own depth.
		if (shown != null && OnScreen(go, out screen))
		{
			// Prints the screen position rounded to whole units, with the invariant culture so the
			// numbers use a plain format.
			output.WriteLine(new string(' ', depth * 2) + go.name + string.Format(CultureInfo.InvariantCulture, " ({0:F0},{1:F0})", screen.x, screen.y) + shown);
			depth++;
		}
		for (int i = 0; i < go.transform.childCount; i++) ShowTree(go.transform.GetChild(i).gameObject, depth, output);
	}
}
