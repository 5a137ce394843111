/*
 * Moves blobs between linked portals. When a collider on the "Blobs" layer enters this trigger,
 * the blob is handed to `_destination.SendObject`. The destination switches its own `_collider`
 * off for 0.5 s, makes the blob ignore its `_blocker` for 3 s, and moves the blob onto its
 * position. The source portal starts the same 3 s ignore against its own `_blocker`. Subclasses
 * call the base `SendObject` first and then set the exit velocity.
 */
using Assets.Scripts.Components;
using System.Collections;
using UnityEngine;

namespace Assets.Scripts.Items.Portals
{
    public class BasePortal : BaseObject
    {
        #region Public Variables

        public BasePortal _destination;
        public GameObject _mask;
        public Collider2D _collider;
		public Collider2D _blocker;

		#endregion

		#region Private Functions
		private void OnTriggerEnter2D(Collider2D colliderOther)
		{
			if(colliderOther.gameObject.layer == LayerMask.NameToLayer("Blobs"))
			{
				_destination.SendObject (colliderOther.gameObject);
				StartCoroutine(IgnoreBlocker(colliderOther));
			}
		}
		#endregion

		#region Public Functions

		public virtual void SendObject(GameObject go)
        {
			StartCoroutine (DelayAndResetCollider (0.5f));
			StartCoroutine(IgnoreBlocker(go.GetComponent<Collider2D>()));
            StartCoroutine(MoveBlob(go));
        }

        /// <summary>
        /// The body is made kinematic for one frame. It is then made dynamic again and teleported
        /// onto this portal's x and y, keeping its own z.
        /// </summary>
        private IEnumerator MoveBlob(GameObject go)
        {
            var rg = go.GetComponent<Rigidbody2D>();
            rg.isKinematic = true;
            yield return null;

            rg.isKinematic = false;
            go.transform.position = new Vector3(
                transform.position.x,
                transform.position.y,
                go.transform.position.z);
        }

		private IEnumerator IgnoreBlocker(Collider2D blob)
		{
			// The pair is ignored only for the 3 s wait. After that, `_blocker` collides with the
			// blob again.
			Physics2D.IgnoreCollision (blob, _blocker, true);
			yield return new WaitForSeconds(3f);
			Physics2D.IgnoreCollision (blob, _blocker, false);
		}

		private IEnumerator DelayAndResetCollider(float t)
		{
			_collider.enabled = false;
			yield return new WaitForSeconds (t);
			_collider.enabled = true;
		}
        #endregion
    }
}
