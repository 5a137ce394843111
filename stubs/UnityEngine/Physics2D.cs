// Stand-in for the Unity engine (UnityEngine): 2D physics. Bodies move under gravity and their
// velocity, colliders find their overlaps in world space, and the game gets its trigger and
// collision messages with contact points; queries honour layer masks. There is no collision
// response: a moving body stops where it first touches a solid collider and doesn't pass into a
// solid it touches, and the game's own code decides what happens next.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4 }

	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		internal Vector2 _force;
		internal Vector2? _movePosition;
		internal float? _moveRotation;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }

		public Vector2 position
		{
			get => transform.position;
			set => transform.position = new Vector3(value.x, value.y, transform.position.z);
		}

		public float rotation
		{
			get => transform.eulerAngles.z;
			set => transform.rotation = Quaternion.Euler(0f, 0f, value);
		}

		public void MovePosition(Vector2 position) => _movePosition = position;

		public void MoveRotation(float angle) => _moveRotation = angle;

		public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

		/// <summary>
		/// Every body acts as if its mass were 1: Unity divides the force or impulse by the body's
		/// mass. Unity also ignores AddForce on a kinematic body, but here an impulse still changes
		/// its velocity, and a Force on it is cleared in Step without being applied.
		/// </summary>
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (mode == ForceMode2D.Impulse) velocity += force;
			else _force += force;
		}

		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force) =>
			AddForce(transform.TransformDirection(relativeForce), mode);

	}

	/// <summary>A collider's outline in world space: a point, a polyline or a closed polygon, thickened by a radius.</summary>
	internal struct Shape
	{
		public Vector2[] Points;
		public bool Closed;
		public float Radius;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }

		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t._parent)
					if (t._gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D body) return body;
				return null;
			}
		}

		internal virtual Shape WorldShape() => new Shape { Points = new[] { (Vector2)transform.TransformPoint(offset) } };

		internal float ScaleFactor
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			}
		}

		public Bounds bounds
		{
			get
			{
				Shape shape = WorldShape();
				var b = new Bounds(shape.Points[0], Vector3.zero);
				foreach (Vector2 p in shape.Points) b.Encapsulate(p);
				b.size += new Vector3(shape.Radius * 2f, shape.Radius * 2f, 0f);
				return b;
			}
		}

	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal override Shape WorldShape() => new Shape
		{
			Points = new[] { (Vector2)transform.TransformPoint(offset) },
			Radius = radius * ScaleFactor
		};
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		internal override Shape WorldShape()
		{
			Vector2 h = size * 0.5f;
			return new Shape
			{
				Points = new[]
				{
					(Vector2)transform.TransformPoint(offset + new Vector2(-h.x, -h.y)),
					(Vector2)transform.TransformPoint(offset + new Vector2(h.x, -h.y)),
					(Vector2)transform.TransformPoint(offset + new Vector2(h.x, h.y)),
					(Vector2)transform.TransformPoint(offset + new Vector2(-h.x, h.y))
				},
				Closed = true
			};
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		private Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

		public Vector2[] points
		{
			get => (Vector2[])_points.Clone();
			set => _points = value == null || value.Length < 2 ? _points : (Vector2[])value.Clone();
		}

		internal override Shape WorldShape() => new Shape
		{
			Points = _points.Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray()
		};
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
		public Vector2 normal { get; internal set; }
	}

	public class Collision2D
	{
		public Collider2D collider { get; internal set; }
		public GameObject gameObject => collider != null ? collider.gameObject : null;
		public Transform transform => collider != null ? collider.transform : null;
		public ContactPoint2D[] contacts { get; internal set; }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Vector2 centroid { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;

		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		private static readonly HashSet<(Collider2D, Collider2D)> _ignored = new HashSet<(Collider2D, Collider2D)>();
		private static readonly Dictionary<(Collider2D, Collider2D), (Vector2 point, Vector2 normal)> _contacts =
			new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();

		internal static void Clear()
		{
			_ignored.Clear();
			_contacts.Clear();
			gravity = new Vector2(0f, -9.81f);
		}

		private static (Collider2D, Collider2D) Key(Collider2D a, Collider2D b) =>
			a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) => IgnoreCollision(collider1, collider2, true);

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
		{
			if (collider1 is null || collider2 is null) return;
			if (ignore) _ignored.Add(Key(collider1, collider2));
			else _ignored.Remove(Key(collider1, collider2));
		}

		private static IEnumerable<Collider2D> Colliders(int layerMask) =>
			Engine.SceneComponents<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);

		// ---- queries ----

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapCircleAll(point, 0f, layerMask);

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
			OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			var circle = new Shape { Points = new[] { point }, Radius = radius };
			return Colliders(layerMask).Where(c => Geometry.Overlap(c.WorldShape(), circle, out _, out _)).ToArray();
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			CircleCastAll(origin, 0f, direction, distance, layerMask).FirstOrDefault();

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			CircleCastAll(origin, 0f, direction, distance, layerMask);

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
			CircleCastAll(origin, radius, direction, distance, layerMask).FirstOrDefault();

		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 dir = direction.normalized;
			foreach (Collider2D c in Colliders(layerMask))
			{
				Shape shape = c.WorldShape();
				if (dir == Vector2.zero)
				{
					if (Geometry.Overlap(shape, new Shape { Points = new[] { origin }, Radius = radius }, out _, out _))
						hits.Add(new RaycastHit2D { collider = c, point = origin, centroid = origin });
					continue;
				}
				if (Geometry.Cast(shape, origin, dir, radius, out float t, out Vector2 normal) && t <= distance)
				{
					Vector2 centroid = origin + dir * t;
					hits.Add(new RaycastHit2D
					{
						collider = c, distance = t, centroid = centroid,
						point = centroid - normal * radius
					});
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		// ---- the step ----

		/// <summary>Whether a pair of colliders interacts at all, and whether it only triggers; bodyOf holds each collider's body.</summary>
		private static bool Interacts(Collider2D a, Collider2D b, Dictionary<Collider2D, Rigidbody2D> bodyOf, out bool trigger)
		{
			trigger = a.isTrigger || b.isTrigger;
			Rigidbody2D ba = bodyOf[a], bb = bodyOf[b];
			// Layers play no part in whether a pair interacts; Unity also checks its layer
			// collision matrix, though by default that lets every pair of layers collide.
			if (ba == null && bb == null) return false;
			if (ba != null && ba == bb) return false;
			if (_ignored.Contains(Key(a, b))) return false;
			if (trigger) return true;
			return (ba != null && !ba.isKinematic) || (bb != null && !bb.isKinematic);
		}

		internal static void Step()
		{
			float dt = Time.fixedDeltaTime;
			List<Collider2D> colliders = Engine.SceneComponents<Collider2D>().Where(c => c.enabled).ToList();
			// A collider's body doesn't change during a step, so it is looked up once.
			Dictionary<Collider2D, Rigidbody2D> bodyOf = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
			foreach (Rigidbody2D body in Engine.SceneComponents<Rigidbody2D>().ToList())
			{
				if (body._moveRotation is float angle) { body.rotation = angle; body._moveRotation = null; }
				if (body._movePosition is Vector2 target) { body.position = target; body._movePosition = null; continue; }
				if (!body.isKinematic)
				{
					body.velocity += (gravity * body.gravityScale + body._force) * dt;
				}
				body._force = Vector2.zero;
				RigidbodyConstraints2D frozen = body.constraints;
				Vector2 velocity = body.velocity;
				if ((frozen & RigidbodyConstraints2D.FreezePositionX) != 0) velocity.x = 0f;
				if ((frozen & RigidbodyConstraints2D.FreezePositionY) != 0) velocity.y = 0f;
				if ((frozen & RigidbodyConstraints2D.FreezeRotation) == 0 && body.angularVelocity != 0f)
					body.rotation += body.angularVelocity * dt;
				if (velocity != Vector2.zero) Move(body, velocity * dt, colliders, bodyOf);
			}
			FindContacts(colliders, bodyOf);
			ParticleSystem.Collide();
		}

		/// <summary>
		/// Moves a body in small steps and stops it where it first touches a solid collider it wasn't
		/// touching; the part of its move into a solid it touches is dropped, so it rests on it.
		/// </summary>
		private static void Move(Rigidbody2D body, Vector2 displacement, List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
		{
			List<Collider2D> own = colliders.Where(c => bodyOf[c] == body).ToList();
			foreach (var contact in _contacts.Where(c => own.Contains(c.Key.Item1) != own.Contains(c.Key.Item2) && bodyOf.ContainsKey(c.Key.Item1) && bodyOf.ContainsKey(c.Key.Item2)
				&& Interacts(c.Key.Item1, c.Key.Item2, bodyOf, out bool trigger) && !trigger))
			{
				// The stored normal points from the second collider to the first: turned towards this body.
				Vector2 normal = own.Contains(contact.Key.Item1) ? contact.Value.Item2 : -contact.Value.Item2;
				float into = Vector2.Dot(displacement, normal);
				if (into >= 0f) continue;
				displacement -= normal * into;
				body.velocity -= normal * Vector2.Dot(body.velocity, normal);
			}
			float size = own.Count == 0 ? 0.25f : Mathf.Max(0.05f, own.Min(c => Mathf.Min(c.bounds.extents.x, c.bounds.extents.y)));
			int steps = Mathf.Clamp(Mathf.CeilToInt(displacement.magnitude / (size * 0.5f)), 1, 64);
			Vector2 part = displacement / steps;
			var solids = new List<(Collider2D mine, Collider2D other)>();
			foreach (Collider2D mine in own)
				foreach (Collider2D other in colliders)
					if (bodyOf[other] != body && Interacts(mine, other, bodyOf, out bool trigger) && !trigger && !_contacts.ContainsKey(Key(mine, other)))
						solids.Add((mine, other));
			for (int i = 0; i < steps; i++)
			{
				body.position += part;
				if (solids.Count == 0) continue;
				if (solids.Any(pair => Geometry.Overlap(pair.mine.WorldShape(), pair.other.WorldShape(), out _, out _))) return;
			}
		}

		private static void FindContacts(List<Collider2D> colliders, Dictionary<Collider2D, Rigidbody2D> bodyOf)
		{
			var now = new Dictionary<(Collider2D, Collider2D), (Vector2, Vector2)>();
			var bodies = colliders.Where(c => bodyOf[c] != null).ToList();
			var shapes = new Dictionary<Collider2D, Shape>();
			Shape ShapeOf(Collider2D c) => shapes.TryGetValue(c, out Shape s) ? s : shapes[c] = c.WorldShape();
			foreach (Collider2D a in bodies)
				foreach (Collider2D b in colliders)
				{
					if (a == b) continue;
					var key = Key(a, b);
					if (now.ContainsKey(key) || !Interacts(a, b, bodyOf, out _)) continue;
					if (Geometry.Overlap(ShapeOf(key.Item1), ShapeOf(key.Item2), out Vector2 point, out Vector2 normal))
						now[key] = (point, normal);
				}
			// Only changes are reported: a pair that stays in contact gets no message, whereas
			// Unity also sends OnCollisionStay2D and OnTriggerStay2D on every step.
			var ended = _contacts.Keys.Where(k => !now.ContainsKey(k)).ToList();
			var started = now.Keys.Where(k => !_contacts.ContainsKey(k)).ToList();
			_contacts.Clear();
			foreach (var pair in now) _contacts[pair.Key] = pair.Value;
			foreach (var key in ended) Dispatch(key.Item1, key.Item2, false, default, default);
			foreach (var key in started)
			{
				if (!key.Item1 || !key.Item2 || !_contacts.TryGetValue(key, out var contact)) continue;
				Dispatch(key.Item1, key.Item2, true, contact.Item1, contact.Item2);
			}
		}

		/// <summary>Sends the enter or exit message to both sides; the normal points from the second collider to the first.</summary>
		private static void Dispatch(Collider2D a, Collider2D b, bool enter, Vector2 point, Vector2 normal)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			string message = (trigger ? "OnTrigger" : "OnCollision") + (enter ? "Enter2D" : "Exit2D");
			Send(a, b, message, trigger, point, normal);
			Send(b, a, message, trigger, point, -normal);
		}

		private static void Send(Collider2D self, Collider2D other, string message, bool trigger, Vector2 point, Vector2 normal)
		{
			if (!self || !other) return;
			object arg = other;
			if (!trigger)
			{
				// Each collision message carries exactly one contact point, the one found when the
				// contact began, and exit messages get zero vectors; Unity can report several
				// contact points for one collision.
				arg = new Collision2D
				{
					collider = other,
					contacts = new[] { new ContactPoint2D { point = point, normal = normal } }
				};
			}
			var receivers = new List<GameObject> { self.gameObject };
			Rigidbody2D body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) receivers.Add(body.gameObject);
			foreach (GameObject go in receivers)
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
					if (mb) Engine.SendMessage(mb, message, arg, true);
		}
	}

	/// <summary>Distances, overlaps and casts between shapes.</summary>
	internal static class Geometry
	{
		private static IEnumerable<(Vector2, Vector2)> Segments(Shape s)
		{
			Vector2[] p = s.Points;
			if (p.Length == 1) yield return (p[0], p[0]);
			for (int i = 0; i + 1 < p.Length; i++) yield return (p[i], p[i + 1]);
			if (s.Closed && p.Length > 2) yield return (p[p.Length - 1], p[0]);
		}

		private static Vector2 ClosestOnSegment(Vector2 a, Vector2 b, Vector2 p)
		{
			Vector2 ab = b - a;
			float len = ab.sqrMagnitude;
			if (len < 1E-12f) return a;
			return a + ab * Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
		}

		private static bool SegmentsCross(Vector2 a, Vector2 b, Vector2 c, Vector2 d)
		{
			float Cross(Vector2 u, Vector2 v) => u.x * v.y - u.y * v.x;
			float d1 = Cross(b - a, c - a), d2 = Cross(b - a, d - a), d3 = Cross(d - c, a - c), d4 = Cross(d - c, b - c);
			return d1 * d2 < 0f && d3 * d4 < 0f;
		}

		/// <summary>The closest points of two segments.</summary>
		private static (Vector2, Vector2) Closest(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1)
		{
			if (SegmentsCross(a0, a1, b0, b1))
			{
				Vector2 r = a1 - a0, s = b1 - b0;
				float t = ((b0.x - a0.x) * s.y - (b0.y - a0.y) * s.x) / (r.x * s.y - r.y * s.x);
				Vector2 x = a0 + r * t;
				return (x, x);
			}
			var options = new[]
			{
				(a0, ClosestOnSegment(b0, b1, a0)), (a1, ClosestOnSegment(b0, b1, a1)),
				(ClosestOnSegment(a0, a1, b0), b0), (ClosestOnSegment(a0, a1, b1), b1)
			};
			return options.OrderBy(o => (o.Item1 - o.Item2).sqrMagnitude).First();
		}

		internal static bool Inside(Shape s, Vector2 p)
		{
			if (!s.Closed) return false;
			bool inside = false;
			Vector2[] v = s.Points;
			for (int i = 0, j = v.Length - 1; i < v.Length; j = i++)
				if ((v[i].y > p.y) != (v[j].y > p.y) && p.x < (v[j].x - v[i].x) * (p.y - v[i].y) / (v[j].y - v[i].y) + v[i].x)
					inside = !inside;
			return inside;
		}

		private static Vector2 Centre(Shape s)
		{
			Vector2 sum = Vector2.zero;
			foreach (Vector2 p in s.Points) sum += p;
			return sum / s.Points.Length;
		}

		/// <summary>The outward normal of a closed shape's edge nearest to a point inside it, and that edge's nearest point.</summary>
		private static (Vector2 point, Vector2 normal) NearestEdge(Shape s, Vector2 p)
		{
			Vector2 centre = Centre(s), best = p, bestNormal = Vector2.up;
			float bestDistance = float.MaxValue;
			foreach ((Vector2 a, Vector2 b) in Segments(s))
			{
				Vector2 q = ClosestOnSegment(a, b, p);
				float d = (q - p).sqrMagnitude;
				if (d >= bestDistance) continue;
				bestDistance = d;
				best = q;
				Vector2 edge = b - a;
				bestNormal = new Vector2(edge.y, -edge.x).normalized;
				if (Vector2.Dot(bestNormal, q - centre) < 0f) bestNormal = -bestNormal;
			}
			return (best, bestNormal);
		}

		/// <summary>Whether two shapes touch; the contact point, and the normal from b to a.</summary>
		internal static bool Overlap(Shape a, Shape b, out Vector2 point, out Vector2 normal)
		{
			float best = float.MaxValue;
			Vector2 pa = default, pb = default;
			foreach ((Vector2 a0, Vector2 a1) in Segments(a))
				foreach ((Vector2 b0, Vector2 b1) in Segments(b))
				{
					(Vector2 x, Vector2 y) = Closest(a0, a1, b0, b1);
					float d = (x - y).sqrMagnitude;
					if (d < best) { best = d; pa = x; pb = y; }
				}
			float distance = Mathf.Sqrt(best);
			if (b.Closed && Inside(b, a.Points[0]))
			{
				(point, normal) = NearestEdge(b, a.Points[0]);
				return true;
			}
			if (a.Closed && Inside(a, b.Points[0]))
			{
				(point, Vector2 n) = NearestEdge(a, b.Points[0]);
				normal = -n;
				return true;
			}
			if (distance > a.Radius + b.Radius + 1E-4f)
			{
				point = normal = default;
				return false;
			}
			if (distance > 1E-6f) normal = (pa - pb) / distance;
			else
			{
				Vector2 towards = Centre(a) - pb;
				normal = towards.sqrMagnitude > 1E-12f ? towards.normalized : Vector2.up;
			}
			point = pb + normal * b.Radius;
			return true;
		}

		/// <summary>Casts a circle of the given radius (zero for a ray) against a shape.</summary>
		internal static bool Cast(Shape s, Vector2 origin, Vector2 dir, float radius, out float distance, out Vector2 normal)
		{
			float r = s.Radius + radius;
			distance = float.MaxValue;
			normal = -dir;
			if (Inside(s, origin))
			{
				distance = 0f;
				return true;
			}
			bool hit = false;
			foreach ((Vector2 a, Vector2 b) in Segments(s))
			{
				Vector2 nearest = ClosestOnSegment(a, b, origin);
				if ((nearest - origin).magnitude <= r)
				{
					distance = 0f;
					normal = -dir;
					return true;
				}
				foreach (Vector2 c in new[] { a, b })
					if (RayCircle(origin, dir, c, r, out float t) && t < distance)
					{
						distance = t;
						normal = (origin + dir * t - c).normalized;
						hit = true;
					}
				Vector2 edge = b - a;
				if (edge.sqrMagnitude < 1E-12f) continue;
				Vector2 n = new Vector2(-edge.y, edge.x).normalized;
				foreach (Vector2 side in new[] { n, -n })
				{
					Vector2 o0 = a + side * r, o1 = b + side * r;
					if (RaySegment(origin, dir, o0, o1, out float t) && t < distance)
					{
						distance = t;
						normal = side;
						hit = true;
					}
				}
			}
			return hit;
		}

		private static bool RayCircle(Vector2 origin, Vector2 dir, Vector2 centre, float r, out float t)
		{
			t = 0f;
			if (r <= 0f) return false;
			Vector2 m = origin - centre;
			float b = Vector2.Dot(m, dir), c = m.sqrMagnitude - r * r;
			if (c > 0f && b > 0f) return false;
			float disc = b * b - c;
			if (disc < 0f) return false;
			t = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
			return true;
		}

		private static bool RaySegment(Vector2 origin, Vector2 dir, Vector2 a, Vector2 b, out float t)
		{
			t = 0f;
			Vector2 s = b - a;
			float denom = dir.x * s.y - dir.y * s.x;
			if (Mathf.Abs(denom) < 1E-9f) return false;
			Vector2 d = a - origin;
			t = (d.x * s.y - d.y * s.x) / denom;
			float u = (d.x * dir.y - d.y * dir.x) / denom;
			return t >= 0f && u >= 0f && u <= 1f;
		}
	}
}
