/*
 * Three events let listeners hear when a blob is created, destroyed or fired; each Publish method
 * calls its event's listeners in the order they subscribed.
 */
using Assets.Scripts.Blobs;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Blob events between the blobs and the managers; raising an event with no listener is safe.
    /// </summary>
    public class EventManager : MonoBehaviour
    {
        public delegate void BlobEvent(BaseBlob blob);
        /// <summary>
        /// The fired event carries no blob, so its listeners, such as triggered spikes, learn only
        /// that a shot happened.
        /// </summary>
        public delegate void BlobFiredEvent();

        public event BlobEvent OnBlobCreated;
        public event BlobEvent OnBlobDestroyed;
        public event BlobFiredEvent OnBlobFiredEvent;

        public void PublishBlobCreatedEvent(BaseBlob blob)
        {
            if (OnBlobCreated != null)
            {
                OnBlobCreated(blob);
            }
        }

        public void PublishBlobDestroyedEvent(BaseBlob blob)
        {
            if (OnBlobDestroyed != null)
            {
                OnBlobDestroyed(blob);
            }
        }

        public void PublishBlobFiredEvent()
        {
            if (OnBlobFiredEvent != null)
            {
                OnBlobFiredEvent();
            }
        }
    }
}
