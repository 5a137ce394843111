/*
 * Particle effect that takes its start colour from the assigned blob colour and destroys its own
 * object once the particle system's duration has passed.
 */
using UnityEngine;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;

namespace Assets.Scripts.Misc
{
    [RequireComponent(typeof(ParticleSystem))]
    public class DeathSplash : MonoBehaviour
    {
        public BlobColor color;
        private ParticleSystem _ps;
        void Start()
        {
            _ps = GetComponent<ParticleSystem>();
            _ps.startColor = color.GetColor();
            Invoke("DestroyAfter", _ps.duration);
        }
        void DestroyAfter()
        {
            Destroy(gameObject);
        }
    }
}
