// Stand-in for the Unity engine: cameras, and drawing, text, animation and audio components that hold data only.
using System;
using System.Linq;

namespace UnityEngine
{
	// An orthographic camera on the whole screen.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public float depth;
		public int cullingMask = -1;

		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get { return Engine.Live().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray(); }
		}

		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		float UnitsPerPixel { get { return 2 * orthographicSize / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - pixelWidth / 2) * UnitsPerPixel, c.y + (p.y - pixelHeight / 2) * UnitsPerPixel, c.z + p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 c = transform.position;
			return new Vector3((w.x - c.x) / UnitsPerPixel + pixelWidth / 2, (w.y - c.y) / UnitsPerPixel + pixelHeight / 2, w.z - c.z);
		}

		/// <summary>
		/// Unlike Unity, whose ray follows the camera's own forward direction, this ray always
		/// points along world +z, and the two conversions above ignore the camera's rotation and
		/// scale.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}

	public class Material : Object
	{
		public Color color = Color.white;

		public Material() { }
		/// <summary>
		/// Only the name and colour are copied, while a Unity material copy also takes the shader,
		/// textures and every other property.
		/// </summary>
		public Material(Material source) { if (source != null) { name = source.name; color = source.color; } }
	}

	public class Font : Object
	{
		public Font(string name) { this.name = name; }
	}

	// A blank placeholder of a given size in pixels.
	public class Sprite : Object
	{
		public Rect rect, textureRect;
		public Bounds bounds;

		public Sprite(string name, float width, float height, float pixelsPerUnit = 100)
		{
			this.name = name;
			rect = textureRect = new Rect(0, 0, width, height);
			bounds = new Bounds(Vector3.zero, new Vector3(width / pixelsPerUnit, height / pixelsPerUnit, 0));
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows = true, receiveShadows = true;
		public Material material = new Material();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	public enum TextAlignment { Left, Center, Right }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAlignment alignment;
		public TextAnchor anchor;
		public float characterSize = 1, lineSpacing = 1, offsetZ;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public bool richText = true;
		public int tabSize = 4;
	}

	public class GUIText : Behaviour
	{
		public string text = "";
	}

	// Remembers the triggers and integers it is given.
	public class Animator : Behaviour
	{
		[NonSerialized] public string lastTrigger;
		[NonSerialized] System.Collections.Generic.Dictionary<string, int> _ints = new System.Collections.Generic.Dictionary<string, int>();

		public void SetTrigger(string name) { lastTrigger = name; }
		public void SetInteger(string name, int value) { _ints[name] = value; }
		public int GetInteger(string name) { int v; return _ints.TryGetValue(name, out v) ? v : 0; }
	}

	public class AudioClip : Object
	{
		public float length;

		public AudioClip(string name, float length = 1) { this.name = name; this.length = length; }
	}

	// Plays in real time: a clip that does not loop ends after its length.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		[NonSerialized] bool _playing;
		[NonSerialized] float _start;

		public bool isPlaying { get { return _playing && clip != null && (loop || Time.realtimeSinceStartup - _start < clip.length); } }
		public void Play() { _playing = true; _start = Time.realtimeSinceStartup; }
		public void Stop() { _playing = false; }
	}

	public static class AudioListener
	{
		public static bool pause;
	}
}
