/*
 * Starts the ads test scene and taps its buttons by name, checking the status text or the log
 * after each tap, then loads a second scene and comes back with Escape.
 */
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>J21: the ads test screen drives the ads plugin through its buttons and returns on back.</summary>
public class AdsSceneTests
{
    [Fact]
    public void AdsTestScreenButtonsAndBack()
    {
        Host.Start("DordevelAdsTestScene");
        // Two taps of the same button show both states, so each tap flips the banner rather than
        // setting it.
        Assert.Contains("text Canvas/Text: Banner: False", Host.Run("tap ToggleBanned", "screen"));
        Assert.Contains("text Canvas/Text: Banner: True", Host.Run("tap ToggleBanned", "screen"));
        Assert.Contains("No native :(", Host.Run("tap LoadButton"));
        Assert.Contains("text Canvas/Text: Rewarded!", Host.Run("tap ShowUnity", "screen"));
        Assert.Contains("text Canvas/Text: Events sent", Host.Run("tap SendEvent", "screen"));
        Host.Run("tap LoadScene");
        Assert.Equal("DordevelAdsTestScene2", SceneManager.GetActiveScene().name);
        // Escape from the second scene must bring back the first, whose status text reads its
        // starting value again.
        Host.Run("key Escape");
        Assert.Equal("DordevelAdsTestScene", SceneManager.GetActiveScene().name);
        Assert.Contains("text Canvas/Text: Ads test", Host.Run("screen"));
    }
}
