/*
 * Swaps full-screen posters, found by panelName, with animations. Each public Show method hides
 * the current poster and then shows the named one. Show and Hide both wait on _isAnimating, so
 * only one animation runs at a time. Started from an idle state, Hide claims the flag before
 * reaching its first yield, so the old poster finishes curling away before the new one appears.
 */
namespace Assets.Scripts.UI
{
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Managers;

    using UnityEngine;

    public class Posters : MonoBehaviour
    {
        public List<CanvasSwitcher> posters;
        private CanvasSwitcher _currentPoster;
        private bool _isAnimating;

        public bool IsAnimating
        {
            get
            {
                return _isAnimating;
            }
        }

        public void ShowGameOverSuccess()
        {
            HideCurrentPoster();
            ShowPoster("GO Success");
        }

        public void ShowGameOverFailure()
        {
            HideCurrentPoster();
            ShowPoster("GO Failure");
        }

        public void ShowPause()
        {
            HideCurrentPoster();
            ShowPoster("Pause");
        }

        public void HideCurrentPoster()
        {
            if (_currentPoster)
            {
                StartCoroutine(Hide(_currentPoster));
            }
        }

        private void ShowPoster(string name)
        {
            // First throws InvalidOperationException when no poster has that name.
            var nextPoster = posters.First(x => x.panelName.Equals(name));
            // Content is refreshed before the poster animates in. DontRequireReceiver lets posters
            // without an UpdateUI method pass silently.
            nextPoster.gameObject.SendMessage("UpdateUI", SendMessageOptions.DontRequireReceiver);

            StartCoroutine(Show(nextPoster));
        }

        private IEnumerator Show(CanvasSwitcher nextPoster)
        {
            while (_isAnimating)
            {
                yield return null;
            }

            _isAnimating = true;
            // Recorded as soon as showing begins, so a later HideCurrentPoster targets it even
            // mid-animation.
            _currentPoster = nextPoster;
            nextPoster.Show();
            Manager.Audio.PlayCurl(true);
            yield return nextPoster.animator.ShowPoster();
            _isAnimating = false;
        }

        private IEnumerator Hide(CanvasSwitcher poster)
        {
            while (_isAnimating)
            {
                yield return null;
            }

            _isAnimating = true;
            Manager.Audio.PlayCurl(false);
            yield return poster.animator.HidePoster();
            poster.Hide();
            // Cleared only after the hide completes.
            _currentPoster = null;
            _isAnimating = false;
        }
    }
}
