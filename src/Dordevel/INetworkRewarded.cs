using System;

namespace Dordevel
{
    public interface INetworkRewarded
    {
        bool IsRewardedVideoLoaded { get; }
        void ShowRewardedVideoAd(Action<bool> onResult);
    }
}
