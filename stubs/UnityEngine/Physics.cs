// Stand-in for the Unity engine: plain 2D physics with no solver; bodies fall, move and pass through each other.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float mass = 1;
		public bool isKinematic;
		public float gravityScale = 1;

		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		/// <summary>
		/// Sleeping here is only a speed below 0.01; Unity's bodies fall asleep after resting and
		/// keep that state until woken.
		/// </summary>
		public bool IsSleeping() { return velocity.sqrMagnitude < 0.0001f; }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody2D body = t.GetComponent<Rigidbody2D>();
					if (body != null) return body;
				}
				return null;
			}
		}

		internal bool Live { get { return enabled && !_destroyed && gameObject.activeInHierarchy && !gameObject._asset; } }
		internal float Scale { get { Vector3 s = transform.localScale; return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
		internal abstract bool Contains(Vector2 p);
		internal abstract bool Overlaps(Vector2 center, float radius);
		internal abstract bool Overlaps(Collider2D other);
	}

	public class CircleCollider2D : Collider2D
	{
		public Vector2 center;
		public float radius = 0.5f;

		internal Vector2 WorldCenter { get { return (Vector2)transform.position + center * Scale; } }
		internal float WorldRadius { get { return radius * Scale; } }

		internal override bool Contains(Vector2 p) { return (p - WorldCenter).magnitude <= WorldRadius; }
		internal override bool Overlaps(Vector2 c, float r) { return (c - WorldCenter).magnitude <= r + WorldRadius; }
		internal override bool Overlaps(Collider2D other) { return other.Overlaps(WorldCenter, WorldRadius); }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 center;
		public Vector2 size = Vector2.one;

		/// <summary>
		/// The box ignores the transform's rotation and stays axis aligned here; Unity's box turns
		/// with its transform.
		/// </summary>
		internal Rect WorldRect
		{
			get
			{
				Vector3 s = transform.localScale;
				Vector2 half = new Vector2(size.x * Mathf.Abs(s.x), size.y * Mathf.Abs(s.y)) / 2;
				Vector2 c = (Vector2)transform.position + new Vector2(center.x * s.x, center.y * s.y);
				return new Rect(c.x - half.x, c.y - half.y, half.x * 2, half.y * 2);
			}
		}

		internal override bool Contains(Vector2 p)
		{
			Rect r = WorldRect;
			return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
		}
		internal override bool Overlaps(Vector2 c, float radius)
		{
			Rect r = WorldRect;
			Vector2 nearest = new Vector2(Mathf.Clamp(c.x, r.xMin, r.xMax), Mathf.Clamp(c.y, r.yMin, r.yMax));
			return (c - nearest).magnitude <= radius;
		}
		internal override bool Overlaps(Collider2D other)
		{
			BoxCollider2D box = other as BoxCollider2D;
			if (box == null) return other.Overlaps(this);
			Rect a = WorldRect, b = box.WorldRect;
			return a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax;
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
		public Rigidbody2D rigidbody;
		public Vector2 relativeVelocity;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only Unity's built-in layer names are known here, and any layer a project adds gives -1,
		/// where Unity returns its index.
		/// </summary>
		public static int NameToLayer(string name)
		{
			switch (name)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "UI": return 5;
				default: return -1;
			}
		}
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		internal static HashSet<(Collider2D, Collider2D)> s_contacts = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			return Engine.Live().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0)
				.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.Live)
				.OrderBy(c => c.transform.position.z);
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			return Colliders(layerMask).FirstOrDefault(c => c.Contains(point));
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
		{
			return Colliders(layerMask).FirstOrDefault(c => c.Overlaps(point, radius));
		}

		// One fixed step: bodies that are not kinematic gain gravity and move, then overlaps that begin or end are told.
		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			foreach (GameObject go in Engine.Live())
			{
				Rigidbody2D body = go.GetComponent<Rigidbody2D>();
				if (body == null || body.isKinematic || !go.activeInHierarchy) continue;
				body.velocity += gravity * body.gravityScale * dt;
				go.transform.position += (Vector3)(body.velocity * dt);
			}

			Collider2D[] all = Colliders(-1).ToArray();
			s_contacts.RemoveWhere(p => !p.Item1.Live || !p.Item2.Live);
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider2D a = all[i], b = all[j];
					Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (a.gameObject == b.gameObject || (ra == null && rb == null) || ra == rb) continue;
					var key = a._id < b._id ? (a, b) : (b, a);
					bool touching = a.Overlaps(b);
					bool was = s_contacts.Contains(key);
					if (touching == was) continue;
					if (touching) s_contacts.Add(key); else s_contacts.Remove(key);
					Tell(a, b, touching);
					if (a.Live && b.Live) Tell(b, a, touching);
				}
			}
		}

		static void Tell(Collider2D self, Collider2D other, bool enter)
		{
			// Only OnTriggerEnter2D is sent for triggers, and no Stay messages of any kind; Unity
			// also sends OnTriggerExit2D and the Stay messages.
			if (self.isTrigger || other.isTrigger)
			{
				if (enter) self.SendMessage("OnTriggerEnter2D", other);
				return;
			}
			Vector2 v = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector2.zero;
			Rigidbody2D body = other.attachedRigidbody;
			Collision2D coll = new Collision2D { collider = other, rigidbody = body, relativeVelocity = (body != null ? body.velocity : Vector2.zero) - v };
			self.SendMessage(enter ? "OnCollisionEnter2D" : "OnCollisionExit2D", coll);
		}
	}
}
