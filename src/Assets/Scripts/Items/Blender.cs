/*
 * Gathers blobs flung in through AddBlob and, once delayStart passes with no new blob, blends them
 * into one color and drains out as many blobs as remain to spawn. While blobs wait, the Timer
 * coroutine lights the toggle buttons one by one, and each new blob starts them over. StartBlend
 * picks the colors and pairs off small blobs, then animation-finished events and coroutines carry
 * the blend through intro, loop, mixing and drain, with SetDrainFrame growing and releasing each
 * output blob. _isBlending refuses new blobs and makes the entrance solid until BlendComplete
 * reopens it; AddRecordData and RestoreRecordData save and reload the held blobs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Blobs;
using Assets.Scripts.Components;
using Assets.Scripts.Enums;
using Assets.Scripts.Extensions;
using Assets.Scripts.Managers;
using Assets.Scripts.Misc;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Scripts.Items
{
    public class Blender : BaseItem, IManageZIndex
    {
        [Tooltip("Time between button activations")]
        public float timeBetweenButtons = 0.5f;
        [Tooltip("Time between when a blob is flung in, and the blending starts")]
        public float delayStart = 1.5f;
        public GameObject blobPrefab;
        public Animator blendColorA;
        public Animator blendColorB;
        public Animator finalBlend;

        public Animator drain;

        public Transform spawnPoint;
        public ToggleButtonGroup toggleButtons;
        public Transform holdingBlobPositions;

        public Collider2D outsideCollider;

        private List<BaseBlob> _containedBlobs = new List<BaseBlob>();
        /// <summary>
        /// Counts blobs to drain out: one per accepted blob, one less per merged small pair, zeroed
        /// after the drain.
        /// </summary>
        private int _numberToSpawn;
        private BlobColor color1 = BlobColor.Blue;
        private BlobColor color2;
        private BlobColor finalColor = BlobColor.Purple;
        private bool _isBlending;
        private int _timerCount;
        public BoxCollider2D entranceTrigger;
        private float _lastBlobTime;
        /// <summary>
        /// The output blob now growing at the spawn point; null between a release and the next
        /// GetSpawnBlob call.
        /// </summary>
        private BaseBlob _spawnedBlob;

        public void ManageZIndex()
        {
            SetZIndex(ObjectName.Blender);
        }

        void Start()
        {
            var events = blendColorA.GetComponent<AnimationEvents>();
            // blendColorA's intro end starts the loop, and each end of finalBlend's animation
            // moves PlayBlendMixing on a step.
            events.OnAnimationFinished += BlendIntroComplete;

            events = finalBlend.GetComponent<AnimationEvents>();
            events.OnAnimationFinished += BlendMixingIntroComplete;

            if(!toggleButtons)
                toggleButtons = GetComponentInChildren<ToggleButtonGroup>();
            if(!holdingBlobPositions)
                holdingBlobPositions = transform.Find("BlobPositions");
        }

        void Update()
        {
            // Each added blob sets _lastBlobTime, so every new blob restarts the wait.
            if (_containedBlobs.Count > 0 && Time.time - _lastBlobTime > delayStart && !_isBlending)
                StartBlend();
        }

        public bool AddBlob(BaseBlob blob)
        {
            // Refused while blending or for a blob already held; callers see this as a false
            // return.
            if (_isBlending || _containedBlobs.Contains(blob))
                return false;

            _containedBlobs.Add(blob);
            _lastBlobTime = Time.time;
            // A new blob starts the button sequence over; the coroutine is only started for the
            // first blob, and the running one carries on from the zeroed count.
            ResetTimer();
            if (_numberToSpawn == 0)
                StartCoroutine(Timer());

            _numberToSpawn++;
            return true;
        }

        void StartBlend()
        {
            Manager.Audio.PlayBlender();
            // Groups the held colors in order of first appearance: Red, Blue, Red gives (Red, 2)
            // then (Blue, 1).
            var results = (from x in _containedBlobs select x.CurrentColor
                into s
                group s by s
                into g
                select new ColorCount<BlobColor, int>(g.Key, g.Count()))
                .ToArray();

            switch (results.Count())
            {
                // One color is kept; two are shown and mixed; three or more show the first two and
                // end brown. Update only calls this with at least one blob, so the result is never
                // empty.
                case 1:
                    finalColor = results[0].Colour;
                    color1 = results[0].Colour;
                    color2 = results[0].Colour;
                    break;

                case 2:
                    color1 = results[0].Colour;
                    color2 = results[1].Colour;
                    finalColor = color1.MixWith(color2);
                    break;

                default:
                    color1 = results[0].Colour;
                    color2 = results[1].Colour;
                    finalColor = BlobColor.Brown;
                    break;
            }
            _isBlending = true;
            // A solid collider in place of the trigger closes the entrance while blending.
            entranceTrigger.isTrigger = false;

            blendColorA.GetComponent<SpriteRenderer>().color = color1.GetColor();
            blendColorB.GetComponent<SpriteRenderer>().color = color2.GetColor();
            finalBlend.GetComponent<SpriteRenderer>().color = finalColor.GetColor();
            drain.GetComponent<SpriteRenderer>().color = finalColor.GetColor();

            MergeSmallBlobs();
            StartCoroutine(ShowBlend());
        }

        void MergeSmallBlobs()
        {
            var smallBlobs = _containedBlobs.Where(b => b.Size == BlobSize.Small).ToArray();
            var smallCount = smallBlobs.Length;

            // Small blobs merge in pairs: with 5, indices 0 and 2 become regular, 1 and 3 are
            // disabled, the fifth stays small, and two fewer blobs drain out.
            if (smallCount % 2 == 1)
                smallCount--;
            for (int i = 0; i < smallCount; i++)
            {
                if (i % 2 == 0)
                {
                    smallBlobs[i].Size = BlobSize.Regular;
                }
                else
                {
                    _containedBlobs.Remove(smallBlobs[i]);
                    smallBlobs[i].Disable();
                    _numberToSpawn--;
                }
            }
        }

        IEnumerator ChangeColorOverTime()
        {
            const float TimeToBlend = 1.2f;
            float elapsedTime = 0f;

            var blendedColor = finalColor.GetColor();
            var rendererA = blendColorA.GetComponent<SpriteRenderer>();
            var rendererB = blendColorB.GetComponent<SpriteRenderer>();

            Color32 colorA = color1.GetColor();
            Color32 colorB = color2.GetColor();
            while (elapsedTime < TimeToBlend)
            {
                // The last step can pass TimeToBlend; Color32.Lerp clamps, so both renderers end
                // on the final color.
                elapsedTime += Time.deltaTime;
                rendererA.color = Color32.Lerp(colorA, blendedColor, elapsedTime / TimeToBlend);
                rendererB.color = Color32.Lerp(colorB, blendedColor, elapsedTime / TimeToBlend);
                yield return null;
            }
        }

        void BlendIntroComplete()
        {
            StartCoroutine(PlayBlendLoop());
            foreach (var blob in _containedBlobs)
            {
                // Hidden, not destroyed; GetSpawnBlob reactivates them as the drained output.
                blob.gameObject.SetActive(false);
            }
        }

        IEnumerator PlayBlendLoop()
        {
            blendColorA.Play("BlendALoop", 0, 0f);
            blendColorB.Play("BlendBLoop", 0, 0f);
            StartCoroutine(ChangeColorOverTime());
            StartCoroutine(AlterBlendingSpeed());
            // After 1.5 s both halves give way to finalBlend, whose intro end raises
            // BlendMixingIntroComplete.
            yield return new WaitForSeconds(1.5f);

            blendColorA.gameObject.SetActive(false);
            blendColorB.gameObject.SetActive(false);
            finalBlend.gameObject.SetActive(true);
            finalBlend.Play("BlendMixingIntro", 0, 0f);
            yield return null;
        }

        IEnumerator AlterBlendingSpeed()
        {
            const float TimeSpeed = 0.8f;

            float elapsedTime = 0f;
            float startSpeed = blendColorA.speed;
            while (elapsedTime < TimeSpeed)
            {
                elapsedTime += Time.deltaTime;
                // Lerps from the current speed toward 1, not from startSpeed; the speed found on
                // entry is put back afterwards.
                blendColorA.speed = Mathf.Lerp(blendColorA.speed, 1f, elapsedTime / TimeSpeed);
                blendColorB.speed = blendColorA.speed;
                yield return null;
            }

            blendColorA.speed = startSpeed;
            blendColorB.speed = startSpeed;
            yield return null;
        }

        void BlendMixingIntroComplete()
        {
            StartCoroutine(PlayBlendMixing());
        }

        bool blendMixingIntroComplete;

        IEnumerator PlayBlendMixing()
        {
            // The flag splits two calls: the first plays the mixing loop then its end, and a later
            // call stops the animator and starts the drain.
            if (!blendMixingIntroComplete)
            {
                blendMixingIntroComplete = true;
                finalBlend.Play("BlendMixingLoop", 0, 0f);
                yield return new WaitForSeconds(0.5f);
                finalBlend.Play("BlendMixingEnd", 0, 0f);
            }
            else
            {
                finalBlend.Stop();
                yield return new WaitForSeconds(0.5f);
                StartCoroutine(BlendComplete());
            }

            yield return null;
        }

        IEnumerator BlendComplete()
        {
            finalBlend.gameObject.SetActive(false);
            const float SpawnSpeed = 0.8f;
            drain.gameObject.SetActive(true);
            drain.Play("BlenderDrainStart", 0, 0f);
            yield return new WaitForSeconds(0.2f);

            // A single blob drains at double animator speed through Blob then LastBlob, 1.6 s in
            // all; the speed is halved back afterwards.
            if (_numberToSpawn == 1)
            {
                drain.speed *= 2f;
                drain.Play("BlenderDrainBlob", 0, 0f);
                yield return new WaitForSeconds(SpawnSpeed);
                drain.Play("BlenderDrainLastBlob", 0, 0f);
                yield return new WaitForSeconds(SpawnSpeed);
                drain.gameObject.SetActive(false);
                drain.speed /= 2f;
            }
            else
            {
                // Each blob but the last plays BlenderDrainBlob and the last plays
                // BlenderDrainLastBlob, 0.8 s apiece, so 3 blobs take 2.4 s.
                for (int i = _numberToSpawn; i > 0; i--)
                {
                    if (i == 1)
                    {
                        drain.Play("BlenderDrainLastBlob", 0, 0f);
                        yield return new WaitForSeconds(SpawnSpeed);
                    }

                    else
                    {
                        drain.Play("BlenderDrainBlob", 0, 0f);
                        yield return new WaitForSeconds(SpawnSpeed);
                    }

                }
            }



            drain.gameObject.SetActive(false);
            // Resets the blend state and reopens the entrance; the buttons clear only after
            // timeBetweenButtons more.
            _numberToSpawn = 0;
            blendMixingIntroComplete = false;
            _isBlending = false;
            entranceTrigger.isTrigger = true;
            yield return new WaitForSeconds(timeBetweenButtons);
            toggleButtons.SetAllOff();
        }

        IEnumerator ShowBlend()
        {
            blendColorA.gameObject.SetActive(true);
            blendColorB.gameObject.SetActive(true);
            blendColorA.Play("BlendAIntro", 0, 0f);
            blendColorB.Play("BlendBIntro", 0, 0f);
            yield return null;
        }

        IEnumerator Timer()
        {
            // Lights button _timerCount + 1 every timeBetweenButtons until all are lit or the
            // blender is empty; ResetTimer zeroing _timerCount restarts the count inside this same
            // loop.
            while (_containedBlobs.Count > 0 && _timerCount < toggleButtons.Count)
            {
                yield return new WaitForSeconds(timeBetweenButtons);
                toggleButtons.Get(_timerCount + 1).Toggle(true);
                _timerCount++;
            }
            _timerCount = 0;
        }

        void ResetTimer()
        {
            _timerCount = 0;
            toggleButtons.SetAllOff();
        }

        public void SetDrainFrame(int frameNumber)
        {
            // One blob grows over frames 0–6 and is released at 6; frame 3 gives half its target
            // scale.
            if (_numberToSpawn == 1)
            {
                GetSpawnBlob().transform.localScale = Vector3.Lerp(Vector3.one*0.1f, GetSpawnBlob().TargetScale, frameNumber/6f);
                if (frameNumber == 6)
                    ReleaseBlob();
            }
            else
            {
                // Several blobs share the frames: 4–6 map to 1–3, so each blob grows in thirds and
                // is released at frames 3 and 6; frame 5 gives two thirds of the scale.
                int scaleFrame = frameNumber < 4 ? frameNumber : frameNumber - 3;
                GetSpawnBlob().transform.localScale = Vector3.Lerp(Vector3.one*0.1f, GetSpawnBlob().TargetScale, scaleFrame/3f);
                if (scaleFrame == 3)
                    ReleaseBlob();
                
            }
        }

        void ReleaseBlob()
        {
            // Clearing the reference makes the next GetSpawnBlob call take a new blob.
            _spawnedBlob.SetDormant(false);
            _spawnedBlob = null;
        }

        BaseBlob GetSpawnBlob()
        {
            if (!_spawnedBlob)
            {
                if (_containedBlobs.Count > 0)
                {
                    _spawnedBlob = _containedBlobs[0];
                    _containedBlobs.Remove(_spawnedBlob);
                }


                // With no held blob left, or a water blob next (which is disabled), a new blob is
                // instantiated from blobPrefab.
                if (_spawnedBlob == null || _spawnedBlob is Water_Blob)
                {
                    if (_spawnedBlob is Water_Blob)
                        _spawnedBlob.Disable();

                    var instance = Instantiate(blobPrefab);
                    _spawnedBlob = instance.GetComponent<BaseBlob>();
                }


                _spawnedBlob.transform.position = spawnPoint.position;
                _spawnedBlob.transform.rotation = Quaternion.identity;
                _spawnedBlob.SetInBlender(false, outsideCollider);
                _spawnedBlob.gameObject.SetActive(true);
                _spawnedBlob.Anim.SetState(BlobAnimationState.BlenderSpawn);
                _spawnedBlob.SetColor(finalColor);
                // Dormant until ReleaseBlob, while SetDrainFrame scales it up at the spawn point.
                _spawnedBlob.SetDormant(true);
                
            }
            return _spawnedBlob;
        }
        
        public override void AddRecordData()
        {
            base.AddRecordData();
            // Saves whether a blend was running and the ids of the held blobs.
            CurrentBuilder.coroutineActive = _isBlending;
            CurrentBuilder.attachedBlobIds = new List<int>();
            foreach (var blob in _containedBlobs)
            {
                CurrentBuilder.attachedBlobIds.Add(blob.Id);
            }
        }

        public override void RestoreRecordData()
        {
            base.RestoreRecordData();
            // Any running blend is dropped and the blender reopened. Refilling through AddBlob also
            // restarts the wait and the button timer.
            StopAllCoroutines();
            _isBlending = false;
            blendMixingIntroComplete = false;
            entranceTrigger.isTrigger = true;
            _numberToSpawn = 0;
            ResetTimer();
            _containedBlobs.Clear();

            // Each saved id is found among the level's blobs and put back through AddBlob, which
            // recounts _numberToSpawn and starts the button timer again.
            foreach (var id in CurrentBuilder.attachedBlobIds)
            {
                var blob = Manager.LevelManager.BlobsInLevel.FirstOrDefault(x => x.Id == id);
                AddBlob(blob);
                blob.SetInBlender(true, outsideCollider);
                Debug.Log("Adding " + id);
            }
            
        }

    }
}
