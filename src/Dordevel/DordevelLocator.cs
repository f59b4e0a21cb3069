using System;

namespace Dordevel
{
    public static class DordevelLocator
    {
        private static DordevelPlugin plugin;

        public static DordevelPlugin getPlugin()
        {
            return plugin ?? (plugin = new DordevelPlugin());
        }
    }

    /// <summary>
    /// Shows the ads through the Admob wrapper.
    /// </summary>
    public class DordevelPlugin
    {
        public bool IsRewardedVideoLoaded
        {
            get { return NetworksFactory.GetWrapperFor(AdNetwork.Admob).GetRewarded().IsRewardedVideoLoaded; }
        }

        public void ShowRewardedVideoAd(Action<bool> onResult)
        {
            NetworksFactory.GetWrapperFor(AdNetwork.Admob).GetRewarded().ShowRewardedVideoAd(onResult);
        }

        public void ShowInterstitial()
        {
            NetworksFactory.GetWrapperFor(AdNetwork.Admob).GetInterstitial().ShowInterstitial();
        }
    }
}
