/*
 * Static wrappers over Unity's Debug log calls. Every method except LogError is Conditional on
 * DEBUG, so calls to them are removed from builds without that symbol. LogError stays in all
 * builds and sends the message with the active scene's name to AnalyticsManager, not to the
 * console. LogException writes only the exception's message.
 */
using UnityEngine;
using Assets.Scripts.Managers;
using UnityEngine.SceneManagement;
using System;

namespace Assets.Scripts.Helpers{
    public static class CustomLogger  {
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public static void LogInfo(string message, UnityEngine.Object obj=null)
        {
            Debug.Log(message, obj);
        }
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public static void LogDebug(string message, UnityEngine.Object obj = null)
        {
            Debug.Log(message, obj);
        }
        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public static void LogWarning(string message, UnityEngine.Object obj = null)
        {
            Debug.LogWarning(message, obj);
        }

        [System.Diagnostics.DebuggerStepThrough]
        public static void LogError(string message, UnityEngine.Object obj = null)
        {
            AnalyticsManager.SendError(message, SceneManager.GetActiveScene().name);
        }

        [System.Diagnostics.Conditional("DEBUG")]
        [System.Diagnostics.DebuggerStepThrough]
        public static void LogException(System.Exception e){
            Debug.LogError(e.Message);
        }
    }
}
