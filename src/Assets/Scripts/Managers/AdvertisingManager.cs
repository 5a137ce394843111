/*
 * Exposes a static advertising event that listeners can subscribe to without a reference to this
 * component; PublishEvent raises it with an AdvertisingActivity value.
 */
namespace Assets.Scripts.Managers {
  using Assets.Scripts.Enums;
  using UnityEngine;

  public class AdvertisingManager : MonoBehaviour {
    public delegate void AdvertisingEvent(AdvertisingActivity activity);
    public static event AdvertisingEvent OnAdvertisingEvent;

    private void Start() {
    }

    public void ShowAd() {
    }

    private static void PublishEvent(AdvertisingActivity activity) {
      // The event is null while nothing has subscribed, and invoking it then would throw, so the
      // call only happens when there is a listener.
      if (OnAdvertisingEvent != null) {
        OnAdvertisingEvent(activity);
      }
    }
  }
}
