/*
 * Sends game results and error reports to Unity Analytics as custom events through two static
 * methods, so callers need no instance. Each method builds a dictionary of named parameters and
 * names the event after an AnalyticsEvent enum value.
 */
namespace Assets.Scripts.Managers {
  using Assets.Scripts.Enums;
  using System.Collections.Generic;
  using UnityEngine;
  using UnityEngine.Analytics;

  public class AnalyticsManager : MonoBehaviour {
    public static void SendGameOver(string levelId, bool won, int score, bool usedWalkthrough) {
      // ToString on the enum gives the member's name, so the event is sent as "LevelComplete".
      string eventName = AnalyticsEvent.LevelComplete.ToString();
      Dictionary<string, object> eventData = new Dictionary<string, object> {
        { "levelId", levelId },
        { "won", won },
        { "score", score },
        { "usedWalkthrough", usedWalkthrough },
      };

      Analytics.CustomEvent(eventName, eventData);
    }

    public static void SendError(string message, string scene) {
      string eventName = AnalyticsEvent.DebugData.ToString();
      Dictionary<string, object> eventData = new Dictionary<string, object> {
        { "scene", scene },
        { "message", message },
      };

      Analytics.CustomEvent(eventName, eventData);
    }
  }
}
