using System;

namespace Dordevel
{
    /// <summary>
    /// The do-nothing provider for ad kinds that a network wrapper lacks: no video is loaded, a
    /// video reports not watched and nothing is shown.
    /// </summary>
    public class DummyNetwork : NetworkSingleton, INetworkInterstitial, INetworkRewarded, INetworkNative
    {
        public bool IsRewardedVideoLoaded { get { return false; } }

        public void ShowRewardedVideoAd(Action<bool> onResult)
        {
            if (onResult != null) onResult(false);
        }

        public void ShowInterstitial() {}
    }
}
