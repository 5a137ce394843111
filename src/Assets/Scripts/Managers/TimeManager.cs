/*
 * Keeps two speed factors beside Unity's clock: a stored game-time value for callers, and an
 * obstacle-time factor that scales frame time for obstacles. The obstacle factor can be set
 * directly or eased toward a target over about one real second. A single coroutine does the easing
 * and picks up new targets while it runs.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class TimeManager : MonoBehaviour
    {
        private float _targetObstacleTime;
        private float _obstacleTime = 1f;
        private bool _lerpingObstacleTime;
        private float _gameTime = 1f;
        
        public float ObstacleTime
        {
            get { return _obstacleTime; }
            set { _obstacleTime = value; }
        }
        public float ObstacleDeltaTime
        {
            // Frame time scaled by the obstacle factor, e.g. 0.5 × 0.033 s ≈ 0.017 s.
            get {return _obstacleTime * Time.deltaTime; }
        }
        public float time { get { return Time.time; } }
        public float deltaTime { get { return Time.deltaTime; } }
        public float fixedDeltaTime { get { return Time.fixedDeltaTime; } }

        public float GameTime
        {
            get
            {
                return _gameTime;
            }
            set
            {
                _gameTime = value;
            }
        }

        public void StartLerpObstacleTime(float newTime)
        {
            _targetObstacleTime = newTime;
            // Only one blend runs at a time; a call during a blend just replaces the target, and
            // the running coroutine detects the change.
            if (!_lerpingObstacleTime)
            {
                StartCoroutine(LerpObstacleTime());
            }
        }

        System.Collections.IEnumerator LerpObstacleTime()
        {
            float amt = 0;
            float startingTime = _obstacleTime;
            float interuptTime = _targetObstacleTime;
            _lerpingObstacleTime = true;
            while(amt < 1)
            {
                yield return null;
                // A changed target restarts progress at 0 and blends from the value reached so far.
                if (interuptTime != _targetObstacleTime)
                {
                    amt = 0;
                    startingTime = _obstacleTime;
                    interuptTime = _targetObstacleTime;
                }
                // Unscaled time makes the blend take about one real second even when timeScale is
                // 0, e.g. blending from 1 to 0.3 gives 0.65 halfway through.
                amt += Time.unscaledDeltaTime;
                _obstacleTime = Mathf.Lerp(startingTime, _targetObstacleTime, amt);
            }
            _lerpingObstacleTime = false;            
        }
    }
}
