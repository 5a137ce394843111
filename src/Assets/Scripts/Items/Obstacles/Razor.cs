/*
 * Splits blobs that pass through the razor. Entering plays a sound. On leaving, a non-small blob
 * shrinks to Small, keeps the first of its composite colours and spawns a clone in the second,
 * while a small blob dies. UpdateWalls can rebuild the attached walls every frame while the razor
 * exists.
 */
using System.Collections;
using Assets.Scripts.Extensions;
using Assets.Scripts.Enums;
using UnityEngine;
using Assets.Scripts.Managers;
using System.Collections.Generic;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Groups;

namespace Assets.Scripts.Items.Obstacles
{
    public class Razor : BaseItem, IManageZIndex
    {
        private Collider2D _collider;
        public BaseGroup[] walls;

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Razor);
        }

        private void Start()
        {
            _collider = GetComponent<Collider2D>();
        }

        public IEnumerator UpdateWalls(Razor razor)
        {
            // A destroyed Unity object compares as false, so the loop stops once the razor is
            // gone; yield null repeats it once per frame.
            while (razor)
            {
                foreach (BaseGroup w in walls)
                {
                    w.Connect(true);
                    w.ScaleMaterials();
                }

                yield return null;
            }
        }

        void OnTriggerEnter2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Blobs"))
                Manager.Audio.PlayRazor();
        }

        void OnTriggerExit2D(Collider2D collision)
        {
            if (collision.gameObject.layer == LayerMask.NameToLayer("Blobs"))
            {
                var blob = collision.gameObject.GetComponent<BaseBlob>();

                // A non-small blob reads two entries from this array, one for each half.
                BlobColor[] colours = blob.CurrentColor.GetCompositColors();

                if (blob.Size != BlobSize.Small)
                {
                    // Example: velocity (2,0) with the razor's right at (1,0) leaves the blob at
                    // (1.5,0) and gives the clone (2.5,0) times 0.8, that is (2,0), so the halves
                    // move apart.
                    Vector2 exitVelocity = blob.Body.velocity;
                    blob.Body.velocity -= (Vector2)transform.right * 0.5f;
                    exitVelocity += (Vector2)transform.right * 0.5f;
                     
                    blob.Size = BlobSize.Small;
                
                    blob.CurrentColor = colours[0];

                    blob.SetSpriteColor(1, false);

                    BaseBlob clonedBlob = Manager.PowerUpManager.Clone(blob, colours[1]);
                    clonedBlob.Body.velocity = exitVelocity*0.8f;
                    clonedBlob.Id = blob.Id + 1;
                
                    // Keeps both halves from triggering the razor again during the four seconds
                    // before collisions are restored.
                    StartCoroutine(IgnoreCollisionForTime(blob.Collider, clonedBlob.Collider, _collider));
                }
                else
                {
                    blob.ShowDeath();
                }
            }
        }

        static IEnumerator IgnoreCollisionForTime(Collider2D blob1, Collider2D blob2, Collider2D current)
        {
            Physics2D.IgnoreCollision(blob1, current , true);
            Physics2D.IgnoreCollision(blob2, current , true);
            
            yield return new WaitForSeconds(4);
            
            Physics2D.IgnoreCollision(blob1, current , false);
            Physics2D.IgnoreCollision(blob2, current , false);
        }
    }
}
