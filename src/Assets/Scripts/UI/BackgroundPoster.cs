namespace Assets.Scripts.UI
{
    using System.Collections;
    using Managers;
    using UnityEngine;

    /// <summary>
    /// The poster that covers a level while it loads and folds away to open it. It runs on
    /// unscaled time, since the level waits for it with time stopped. A retry has no fold, so the
    /// poster is not shown then.
    /// </summary>
    public class BackgroundPoster : MonoBehaviour
    {
        public float foldSeconds = 1f;
        public bool isFinished;

        private void Awake()
        {
            if (Manager.LevelManager.IsRetry)
            {
                gameObject.SetActive(false);
            }
        }

        public void Init()
        {
            isFinished = false;
            StartCoroutine(Fold());
        }

        private IEnumerator Fold()
        {
            Vector3 scale = transform.localScale;
            float amount = 0f;
            while (amount < 1f)
            {
                amount = Mathf.Clamp01(amount + Time.unscaledDeltaTime / foldSeconds);
                transform.localScale = new Vector3(scale.x, scale.y * (1f - amount), scale.z);
                yield return null;
            }
            isFinished = true;
            gameObject.SetActive(false);
        }
    }
}
