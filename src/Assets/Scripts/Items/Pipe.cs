using Assets.Scripts.Components;
using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// A water pipe: once the level plays, its stream (a child particle system tagged "Water")
    /// pushes free blobs along the pipe with this force each time a drop hits them.
    /// </summary>
    public class Pipe : BaseObject
    {
        public static float force = 15f;

        public ParticleSystem emission;

        public void Play()
        {
            emission.Play();
        }
    }
}
