// Stand-in for the Unity engine (UnityEngine): ParticleSystem keeps its state; while it plays,
// its stream of particles runs along the system's forward axis in the plane (its right axis
// when forward faces the camera) for startSpeed * startLifetime, and what it meets gets
// OnParticleCollision, as Unity's particle collision module sends it.
using System.Linq;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool _stopped;
		private float _startedAt;

		public ParticleSystem() { _startedAt = Time.time; }

		public Color startColor { get; set; } = Color.white;
		public float startSpeed { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float duration { get; set; } = 5f;
		public bool playOnAwake { get; set; } = true;

		/// <summary>Whether the particles collide with the world and send OnParticleCollision.</summary>
		public bool collides { get; set; } = true;

		public bool isPlaying => !_stopped && (playOnAwake || _startedAt >= 0f && _played);

		private bool _played;

		public void Play() => Play(true);

		public void Play(bool withChildren)
		{
			_stopped = false;
			_played = true;
			_startedAt = Time.time;
			if (withChildren) foreach (ParticleSystem child in gameObject.GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Play(false);
		}

		internal static void Collide()
		{
			foreach (ParticleSystem ps in Engine.SceneComponents<ParticleSystem>().ToArray())
			{
				if (!ps || !ps.isPlaying || !ps.collides) continue;
				Vector2 dir = ps.transform.forward;
				if (dir.magnitude < 0.1f) dir = ps.transform.right;
				foreach (RaycastHit2D hit in Physics2D.RaycastAll(ps.transform.position, dir, ps.startSpeed * ps.startLifetime))
				{
					if (hit.collider.isTrigger || hit.collider.transform.IsChildOf(ps.transform.root)) continue;
					GameObject other = hit.collider.attachedRigidbody != null ? hit.collider.attachedRigidbody.gameObject : hit.collider.gameObject;
					foreach (MonoBehaviour mb in other.GetComponents<MonoBehaviour>())
						if (mb) Engine.SendMessage(mb, "OnParticleCollision", ps.gameObject, true);
					foreach (MonoBehaviour mb in ps.gameObject.GetComponents<MonoBehaviour>())
						if (mb) Engine.SendMessage(mb, "OnParticleCollision", other, true);
				}
			}
		}
	}
}
