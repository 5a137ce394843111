/*
 * Plays a trampoline bounce animation and sound on every collision, after the base collision
 * handling.
 */
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts.Items
{
    public class Trampoline : BaseItem, IManageZIndex
    {
        public Animator anim;

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Trampoline);
        }

        public override void OnCollisionEnter2D(Collision2D collision)
        {
            base.OnCollisionEnter2D(collision);
            // Only the first contact is checked. A normal that differs from the trampoline's up
            // plays the up-bounce animation. Otherwise the down-bounce plays.
            ShowHit(collision.contacts[0].normal != (Vector2) transform.up);
            Manager.Audio.PlayTrampoline();
        }

        private void ShowHit(bool fromTop)
        {
            if (fromTop)
            {
                anim.Play("Trampoline_Bounce_Up", 0, 0f);
            }
            else
            {
                anim.Play("Trampoline_Bounce_Down", 0, 0f);
            }
        }
    }
}
