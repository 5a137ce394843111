/*
 * Music plays on a looping source and one-shot effects on a second source, with two more sources
 * for the build-up clip and the looping drums; Awake creates all four, so it must run before any
 * Play or Stop call. Turning sound off mutes every source, and effects are also skipped outright
 * while it is off.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Plays the game's music and sounds through its own audio sources. SoundOn is kept in
    /// PlayerPrefs, and every sound honours it.
    /// </summary>
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Stores 1 for on and 0 for off; with no stored value the sound counts as on.
        /// </summary>
        private const string SoundOnKey = "SoundOn";

        [Header("Music")]
        public AudioClip menuMusic;
        public AudioClip gameMusic;

        [Header("Menu")]
        public AudioClip menuClick;
        public AudioClip stageChange;
        public AudioClip curlShow;
        public AudioClip curlHide;

        [Header("Game")]
        public AudioClip fire;
        public AudioClip splat;
        public AudioClip goal;
        public AudioClip goalFail;
        public AudioClip levelWon;
        public AudioClip failure;
        public AudioClip starDing;
        public AudioClip blender;
        public AudioClip razor;
        public AudioClip trampoline;
        public AudioClip slowDown;
        public AudioClip buildUp;
        public AudioClip drums;
        public AudioClip[] offscreen;

        private AudioSource _music;
        private AudioSource _effects;
        private AudioSource _buildUp;
        private AudioSource _drums;

        public bool SoundOn
        {
            // Read from PlayerPrefs on every call, and any stored value other than 1 counts as
            // off.
            get { return PlayerPrefs.GetInt(SoundOnKey, 1) == 1; }
            set
            {
                PlayerPrefs.SetInt(SoundOnKey, value ? 1 : 0);
                // Mute is applied at once, so music already playing falls silent or is heard
                // again.
                UpdateMute();
            }
        }

        private void Awake()
        {
            // The music and drums sources loop; the effects and build-up sources play once.
            _music = gameObject.AddComponent<AudioSource>();
            _music.loop = true;
            _effects = gameObject.AddComponent<AudioSource>();
            _buildUp = gameObject.AddComponent<AudioSource>();
            _drums = gameObject.AddComponent<AudioSource>();
            _drums.loop = true;
            // Applies the saved setting before anything can play.
            UpdateMute();
        }

        private void UpdateMute()
        {
            foreach (AudioSource source in new[] { _music, _effects, _buildUp, _drums })
            {
                // Skips sources not yet created, as when SoundOn is set before Awake has run.
                if (source)
                {
                    source.mute = !SoundOn;
                }
            }
        }

        private void PlayMusic(AudioClip clip)
        {
            // Asking for the clip already playing leaves it running rather than restarting it; the
            // same clip on a stopped source starts again.
            if (_music.clip == clip && _music.isPlaying)
            {
                return;
            }
            _music.clip = clip;
            _music.Play();
        }

        private void PlayEffect(AudioClip clip)
        {
            // A missing clip plays nothing; PlayOneShot lets several effects overlap on the one
            // source.
            if (clip && SoundOn)
            {
                _effects.PlayOneShot(clip);
            }
        }

        public void PlayMenuMusic()
        {
            PlayMusic(menuMusic);
        }

        public void PlayGameMusic()
        {
            PlayMusic(gameMusic);
        }

        public void StopGameMusic()
        {
            // Only the game music is stopped; if the menu music is playing it keeps running.
            if (_music.clip == gameMusic)
            {
                _music.Stop();
            }
        }

        public void StopAll()
        {
            _music.Stop();
            _effects.Stop();
            _buildUp.Stop();
            _drums.Stop();
        }

        public void PlayMenuClick()
        {
            PlayEffect(menuClick);
        }

        public void PlayStageChange()
        {
            PlayEffect(stageChange);
        }

        /// <summary>
        /// The page curl of a poster being shown, or being taken away.
        /// </summary>
        public void PlayCurl(bool isShowing)
        {
            PlayEffect(isShowing ? curlShow : curlHide);
        }

        public void PlayFire()
        {
            PlayEffect(fire);
        }

        public void PlaySplat()
        {
            PlayEffect(splat);
        }

        /// <summary>
        /// A blob landing in its own colour's can, or a can that took the wrong colour.
        /// </summary>
        public void PlayGoalSound(bool won)
        {
            PlayEffect(won ? goal : goalFail);
        }

        public void PlayLevelWon()
        {
            PlayEffect(levelWon);
        }

        public void PlayFailure()
        {
            PlayEffect(failure);
        }

        public void PlayStarDing()
        {
            PlayEffect(starDing);
        }

        public void PlayBlender()
        {
            PlayEffect(blender);
        }

        public void PlayRazor()
        {
            PlayEffect(razor);
        }

        public void PlayTrampoline()
        {
            PlayEffect(trampoline);
        }

        public void PlaySlowDownSound()
        {
            PlayEffect(slowDown);
        }

        /// <summary>
        /// The tension before a blob reaches a can: the build-up with the drums under it.
        /// </summary>
        public void PlayBuildUp()
        {
            // These skip the SoundOn check and rely on the sources' mute; the drums loop until
            // StopDrums, while the build-up plays once unless StopBuildUp ends it.
            _buildUp.clip = buildUp;
            _buildUp.Play();
            _drums.clip = drums;
            _drums.Play();
        }

        public void StopBuildUp()
        {
            _buildUp.Stop();
        }

        public void StopDrums()
        {
            _drums.Stop();
        }

        public void PlayOffscreenRandom()
        {
            if (offscreen != null && offscreen.Length > 0)
            {
                // The integer Random.Range excludes its upper end, so any index from 0 to Length -
                // 1 can come up; an empty or unset array plays nothing.
                PlayEffect(offscreen[Random.Range(0, offscreen.Length)]);
            }
        }
    }
}
