/*
 * Decides the level's outcome as blobs land in the goal can. BlobInCan compares each blob's colour
 * with the goal's. A match sets the win flag and plays the jet, Water turns the goal White, and
 * any other colour is mixed into the goal. A goal left Brown starts the game-over sequence. Every
 * blob that enters is killed, and the win flag and spotlight state go to and from the record
 * builder.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Managers;

namespace Assets.Scripts.Items
{
    public class Goal : Colorable, IManageZIndex
    {
        #region Setup

        public SpriteRenderer shinyRim;
        public SpriteRenderer spotlight;
        public SpriteRenderer jetSprite;
        public Animator jetAnimator;
        public GameObject warningMarker;

        public SlowDownArea slowDownArea;
        
        public bool _hasWon;
        private bool _useSpotlight = true;

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Goal);
        }

        public override void Awake()
        {
            base.Awake();

            // Any blob death, not only one in the can, resets the slow-down area; OnDestroy
            // removes the handler.
            Manager.Events.OnBlobDestroyed += OnBlobKilled;
        }

        void OnDestroy()
        {
            Manager.Events.OnBlobDestroyed -= OnBlobKilled;
        }

        #endregion

        #region Goal logic

        bool CheckWinCondition(BaseBlob collidingBlob)
        {
            // Only ever sets the flag to true, so a won goal stays won; BlobInCan ignores the
            // return value and reads _hasWon instead.
            if (collidingBlob.CurrentColor == CurrentColor) _hasWon = true;

            return _hasWon;
        }

        public void ShowSpotlight(bool show)
        {
            // Rim and spotlight share one state, shown only when spotlights are in use and show is
            // true.
            spotlight.enabled = shinyRim.enabled = _useSpotlight && show;
        }

        void OnBlobKilled(BaseBlob blob)
        {
            if (slowDownArea)
            {
                slowDownArea.ResetNow();
            }
        }

        public void BlobInCan(BaseBlob collidingBlob)
        {
            if (slowDownArea)
            {
                slowDownArea.ResetNow();
            }
            
            // After a win, further blobs are removed without changing the goal's colour.
            if (_hasWon)
            {
                collidingBlob.Kill(false);
                return;
            }
            
            CheckWinCondition(collidingBlob);

            if (_hasWon == true)
            {
                ShowJet();
                collidingBlob.Kill(false);
                return;
            }
            else if(collidingBlob.CurrentColor == BlobColor.Water)
            {
                SetColor(BlobColor.White, true);
                
                Manager.Audio.PlayGoalSound(false);
            }
            else
            {
                MixObjects(this, collidingBlob, true);

                Manager.Audio.PlayGoalSound(false);
            }

            collidingBlob.Kill(false);

            // Checked after the mix, so the blob that turns the goal Brown also places the warning
            // marker and starts the delayed game over.
            if (CurrentColor == BlobColor.Brown)
            {
                SplatManager.CreateWarningMarker(transform.position);
                StartCoroutine(Manager.LevelManager.DelayAndShowGameOver(false));
            }
        }

        public void ShowJet()
        {
            // Does nothing before a win, so an early call has no effect.
            if (_hasWon)
            {
                jetSprite.enabled = true;
                jetAnimator.enabled = true;
                jetSprite.color = CurrentColor.GetColor();

                jetAnimator.Play("GoalAnimation", 0, 0);
            
                Manager.Audio.StopBuildUp();
                Manager.Audio.PlayGoalSound(true);
                Manager.Audio.PlayLevelWon();
            }
        }

        #endregion

        #region Record handling

        public override void AddRecordData()
        {
            base.AddRecordData();

            CurrentBuilder.goalHasWon = _hasWon;
            // Saves the spotlight's current visibility; restoring goes through ShowSpotlight, so
            // the rim follows it too.
            CurrentBuilder.goalShowSpotlight = spotlight.enabled;
        }

        public override void RestoreRecordData()
        {
            base.RestoreRecordData();

            _hasWon = CurrentBuilder.goalHasWon;

            ShowSpotlight(CurrentBuilder.goalShowSpotlight);
        }
        #endregion
    }

}
