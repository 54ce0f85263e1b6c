// Stand-in for the Dordevel ads plugin (Dordevel.DordevelLocator): no real ads, prints each call to stdout.
using System;
using UnityEngine.UI;

namespace Dordevel
{
    /// <summary>The ads plugin surface the game calls.</summary>
    public interface IDordevelPlugin
    {
        bool CanShowPersonalizedAds { get; }
        bool IsRewardedVideoLoaded { get; }
        void Init();
        void ShowInterstitial();
        void ShowBanner();
        void HideBanner();
        Action ShowNativeOn(Image image, Text text);
        void ShowRewardedVideoAd(Action onReward, Action onClose = null);
        void SendEvent(params string[] values);
    }

    public static class DordevelLocator
    {
        static readonly IDordevelPlugin plugin = new PrintingAdsPlugin();

        public static IDordevelPlugin getPlugin() => plugin;
    }

    /// <summary>No consent, a rewarded video always ready and watched to the end at once, no native ad.</summary>
    internal sealed class PrintingAdsPlugin : IDordevelPlugin
    {
        public bool CanShowPersonalizedAds => false;
        public bool IsRewardedVideoLoaded => true;

        public void Init() => Print("Init");
        public void ShowInterstitial() => Print("ShowInterstitial");
        public void ShowBanner() => Print("ShowBanner");
        public void HideBanner() => Print("HideBanner");

        public Action ShowNativeOn(Image image, Text text)
        {
            Print("ShowNativeOn");
            return null;
        }

        public void ShowRewardedVideoAd(Action onReward, Action onClose = null)
        {
            Print("ShowRewardedVideoAd");
            onReward?.Invoke();
            onClose?.Invoke();
        }

        public void SendEvent(params string[] values) => Print("SendEvent " + string.Join(" ", values ?? new string[0]));

        static void Print(string line) => Console.WriteLine("[Ads] " + line);
    }
}
