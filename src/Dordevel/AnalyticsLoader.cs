using UnityEngine;

namespace Dordevel {
  public class AnalyticsLoader {
    private string amplitudeId;

    public void InitAmplitude(string amplitudeId) {
      // Skips re-initialisation with the same id; a null amplitudeId throws here.
      if (amplitudeId.Equals(this.amplitudeId)) {
        return;
      }
      this.amplitudeId = amplitudeId;
      // Opt-out is set before init so it applies from the first event; without consent to
      // personalized ads the player is not tracked.
      Amplitude.Instance.setOptOut(!DordevelLocator.getPlugin().CanShowPersonalizedAds);
      Amplitude.Instance.logging = false;
      Amplitude.Instance.init(amplitudeId);
      Debug.Log("Init amplitude " + amplitudeId);
    }
  }
}
