/*
 * Base for level items: shared tuning fields, a TimeManager shortcut and an empty collision hook
 * for subclasses to override.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class BaseItem : BaseObject
    {
        /// <summary>
        /// In subclasses the name Time means this property, not UnityEngine.Time, so Blender's
        /// Time.time reads the TimeManager.
        /// </summary>
        public TimeManager Time { get { return Manager.TimeManager; } }

        [Tooltip("The percentage of the blobs velocity turned into a bounce.")]
        public float bounceFactor;

        [HideInInspector]
        public bool handlesSplat = false;

        [Tooltip("Can the object animate? If this is a killing obstacle, it will do so even if activated is set to false.")]
        public bool activated = true;

        public virtual void OnCollisionEnter2D(Collision2D collision)
        {
            return;
        }
    }
}
