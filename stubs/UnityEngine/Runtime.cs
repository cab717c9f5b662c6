// Stand-in for the Unity engine: time, input, screen, application, saved preferences and the console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameTime = 1f / 60f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// Unlike Unity, where this step can be set and defaults to 0.02, it is fixed here.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale = 1;
		public static int frameCount { get; private set; }
		/// <summary>
		/// Unlike Unity, where this is wall-clock time, here it is derived from frames: after 120
		/// frames it reads 2 seconds whatever the frame rate or timeScale.
		/// </summary>
		public static float realtimeSinceStartup { get { return frameCount * FrameTime; } }

		internal static void Advance()
		{
			deltaTime = FrameTime * timeScale;
			time += deltaTime;
			frameCount++;
		}

		internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; timeScale = 1; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { None = 0, Escape = 27 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }

		public Touch(int fingerId, Vector2 position, TouchPhase phase) : this()
		{
			this.fingerId = fingerId;
			this.position = position;
			this.phase = phase;
		}
	}

	public static class Input
	{
		internal static Touch[] s_next = new Touch[0];
		internal static List<KeyCode> s_nextKeys = new List<KeyCode>();
		static Touch[] s_touches = new Touch[0];
		static KeyCode[] s_keysUp = new KeyCode[0];
		static Vector3 s_mouse;

		public static Touch[] touches { get { return s_touches; } }
		public static Vector3 mousePosition { get { return s_mouse; } }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

		// The touches and keys that the host set become this frame's.
		internal static void NextFrame()
		{
			s_touches = s_next;
			s_next = new Touch[0];
			s_keysUp = s_nextKeys.ToArray();
			s_nextKeys.Clear();
			// The mouse follows only the first touch and keeps its last place when no touch comes.
			if (s_touches.Length > 0) s_mouse = s_touches[0].position;
		}

		internal static void Reset() { s_next = new Touch[0]; s_nextKeys.Clear(); NextFrame(); s_mouse = Vector3.zero; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 800 by 480, unlike Unity, which reports the real window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
	}

	public static class Application
	{
		public static string persistentDataPath { get; set; } = Path.GetTempPath();
		public static string loadedLevelName { get; internal set; } = "";

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name) { Engine.s_pendingLevel = name; }
		public static void Quit() { Engine.s_quit = true; }
	}

	// Kept in a file in Application.persistentDataPath.
	public static class PlayerPrefs
	{
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		static Dictionary<string, int> Load()
		{
			Dictionary<string, int> prefs = new Dictionary<string, int>();
			if (File.Exists(FilePath))
				foreach (string line in File.ReadAllLines(FilePath))
				{
					int eq = line.LastIndexOf('=');
					if (eq > 0) prefs[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
				}
			return prefs;
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return Load().TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Dictionary<string, int> prefs = Load();
			prefs[key] = value;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllLines(FilePath, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}
}
