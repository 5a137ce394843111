/*
 * Spawns a blob prefab where the pointer clicks, converting the mouse position through the main
 * camera cached in Start. The blob's colour is set to red or to a random colour.
 */
using Assets.Scripts.Blobs;
using Assets.Scripts.Enums;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Tests
{
    public class TestSplat : MonoBehaviour, IPointerClickHandler
    {
        public GameObject blobPrefab;
        public bool randomColor;

        private Camera _main;

        public void OnPointerClick(PointerEventData eventData)
        {
            Vector3 position = _main.ScreenToWorldPoint(Input.mousePosition);
            // The mouse position has zero depth, so ScreenToWorldPoint returns the camera's z; z
            // is reset to 0 here.
            position.z = 0;
            BaseBlob bb =
                Instantiate(blobPrefab, position, Quaternion.identity)
                    .GetComponent<BaseBlob>();
            if (randomColor)
            {

                // The integer Range excludes its maximum, so rand is 0, 1 or 2, which casts to the
                // first three BlobColor values.
                int rand = Random.Range(0, 3);
                bb.SetColor((BlobColor) rand);
            }
            else
            {
                bb.SetColor(BlobColor.Red);
            }

            bb.Anim.Anim.enabled = true;

        }

        void Start()
        {
            _main = Camera.main;
        }
    }
}
