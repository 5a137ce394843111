/*
 * A rating picker. Init stores the level data and where the window was opened from, resets the
 * rating to 0 and shows the window. Each click highlights the first N images. Submit sends the
 * rating to LevelManager, or with the level data to AWSManager when the window came from a card,
 * then hides.
 */
namespace Assets.Scripts.UI
{
    using LevelCreator;

    using Managers;

    using UnityEngine;
    using UnityEngine.UI;

    public class RatingWindow : MonoBehaviour
    {
        public Image[] ratingButtonImages;
        public Color selectedColor;
        public Color fadedColor;
        
        private int _selectedRating;
        private LevelCreationData _lcd;
        private bool _isFromCard;

        public void Init(LevelCreationData lcd, bool isFromCard)
        {
            _lcd = lcd;
            _isFromCard = isFromCard;

            OnRatingClick(0);
            gameObject.SetActive(true);
        }

        public void OnRatingClick(int rating)
        {
            for (int i = 0; i < ratingButtonImages.Length; i++)
            {
                // With rating 3 and 5 images, images 0 to 2 are selected and 3 to 4 are faded.
                ratingButtonImages[i].color = i < rating ? selectedColor : fadedColor;
            }

            _selectedRating = rating;
        }

        public void OnSubmitClick()
        {
            if (!_isFromCard)
            {
                Manager.LevelManager.SubmitRating(_selectedRating);
            }
            else
            {
                Manager.AWSManager.UpdatePlayerMeta(_lcd, _selectedRating, 0, 0, 0);
            }

            gameObject.SetActive(false);
        }
    }
}
