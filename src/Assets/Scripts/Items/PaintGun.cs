using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Blobs;
using UnityEngine;

namespace Assets.Scripts.Items
{
    /// <summary>
    /// A paint gun with one to three hoppers: a blob that hits it drops into a free hopper and is
    /// shot out of the muzzle; with every hopper full it bounces off.
    /// </summary>
    public class PaintGun : BaseItem
    {
        public int hopperCount = 1;
        public Transform muzzle;
        public float fireSpeed = 8f;
        public float fireDelay = 0.5f;

        private readonly List<BaseBlob> _loaded = new List<BaseBlob>();

        public bool AddBlob(BaseBlob blob)
        {
            if (_loaded.Count >= hopperCount || _loaded.Contains(blob))
            {
                return false;
            }
            _loaded.Add(blob);
            blob.Body.velocity = Vector2.zero;
            blob.SetDormant(true, false);
            blob.transform.position = new Vector3(muzzle.position.x, muzzle.position.y, blob.transform.position.z);
            StartCoroutine(Shoot(blob));
            return true;
        }

        private IEnumerator Shoot(BaseBlob blob)
        {
            yield return new WaitForSeconds(fireDelay * _loaded.Count);
            _loaded.Remove(blob);
            if (!blob || blob.Disabled)
            {
                yield break;
            }
            blob.transform.position = new Vector3(muzzle.position.x, muzzle.position.y, blob.transform.position.z);
            blob.SetDormant(false, false);
            blob.Fire(muzzle.right * fireSpeed, GetComponentInChildren<Collider2D>());
        }
    }
}
