/*
 * Wraps Everyplay gameplay recording. Start enables recording only on device models whose name
 * begins with an entry of a fixed list. Everyplay's ready callback then decides whether recording
 * is possible and starts a frame-rate monitor. StartRecording and StopRecording bracket a clip,
 * HasRecording gates playback of the last clip, and the monitor stops and disables recording once
 * the measured rate drops below 30. Live broadcasting is reported as unsupported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ReplayManager : MonoBehaviour
    {
        List<string> _whiteList;
        bool _canRecord;
        bool _isRecording;
        bool _isBroadcasting;
        bool _isPaused;
        bool _recordingFinished;
        int _frames;
        float _updateInterval = 0.5f;
        float _fps;
        float _timeNow;
        double _lastInterval;
        public bool HasRecording
        {
            get { return _recordingFinished; }
            set { _recordingFinished = value; }
        }
        public bool SupportsLive
        {
            get { return false; }
        }
        public bool IsBroadcasting
        {
            get { return _isBroadcasting; }
            set { _isBroadcasting = value; }
        }
        void Start()
        {
            _whiteList = new List<string>();
            _whiteList.Add("SM-G900"); _whiteList.Add("SM-G920"); _whiteList.Add("SM-G925"); _whiteList.Add("SM-G928");
            _whiteList.Add("SM-G930"); _whiteList.Add("SM-G935"); _whiteList.Add("SM-N920"); _whiteList.Add("LGE Nexus");
            _whiteList.Add("HTC One"); _whiteList.Add("G-2PW"); _whiteList.Add("940-81761");
            string currentModel = SystemInfo.deviceModel;
            // Prefix match against the device model; with no match Everyplay is never initialized,
            // _canRecord stays false and every recording call below does nothing.
            if (!_whiteList.Exists(x => { return currentModel.StartsWith(x); })){ return; }
            Everyplay.Initialize();
            Everyplay.ReadyForRecording += OnReadyForRecording;
        }
        void OnReadyForRecording(bool enabled)
        {
            // Every check must pass, and one false result leaves recording off; the frame-rate
            // monitor is started only when recording is on.
            _canRecord = enabled && Everyplay.IsSupported() && Everyplay.IsRecordingSupported() && Everyplay.IsReadyForRecording();
            if (_canRecord)
            {
                StartCoroutine(MoniterFPS());
            }
        }
        void OnDestroy()
        {
            Everyplay.ReadyForRecording -= OnReadyForRecording;
        }
        public void StartBroadcast()
        {
        }
        public void StopBroadcast()
        {
        }

        public void StartRecording()
        {
            // Refused while the broadcasting flag is set; it also clears any earlier finished
            // clip, so PlayLastRecording does nothing while this recording runs.
            if (_canRecord && !_isBroadcasting)
            {
                _recordingFinished = false;
                _isRecording = true;
                Everyplay.StartRecording();
            }
        }
        public void StopRecording()
        {
            if (_isRecording)
            {
                _isRecording = false;
                // Marks a clip as available for PlayLastRecording; a stop without a running
                // recording changes nothing.
                _recordingFinished = true;
                Everyplay.StopRecording();
            }
        }
        public void PlayLastRecording()
        {
            if (_recordingFinished)
            {
                Everyplay.PlayLastRecording();
            }
        }

        public void SetMetaData(int levelNumber, int levelTime, int levelStars, int levelScore, int extraBlobs)
        {
            Everyplay.SetMetadata("level", levelNumber);
            Everyplay.SetMetadata("score", levelScore);
            Everyplay.SetMetadata("time", levelTime);
            Everyplay.SetMetadata("stars", levelStars);
            Everyplay.SetMetadata("extraBlobs", extraBlobs);
        }

        IEnumerator MoniterFPS()
        {
            yield return null;
            yield return null;
            yield return null;
            while (_canRecord)
            {
                _frames++;
                _timeNow = Time.realtimeSinceStartup;
                // A new rate is computed only after more than half a second of real time has
                // passed; between samples the previous rate is kept.
                if (_timeNow > _lastInterval + _updateInterval)
                {
                    // Frames counted since the last sample are divided by the real seconds
                    // elapsed, e.g. 20 frames over 0.5 s gives 40; real time is used so that
                    // changes to timeScale do not skew the result.
                    _fps = (float)(_frames / (_timeNow - _lastInterval));
                    _frames = 0;
                    _lastInterval = _timeNow;
                }
                // Checked every frame against the last sample; below 30 the current recording is
                // stopped and marked unplayable, and the loop then ends because _canRecord is
                // false.
                if (_fps < 30)
                {
                    StopRecording();
                    _recordingFinished = false;
                    _canRecord = false;
                }
                yield return null;
            }
        }
    }
}
