// Plain stand-ins for the ad network services (Admob, Dordevel ads): a video is always loaded and watched; an interstitial only logs.
using UnityEngine;

namespace Dordevel
{
    public abstract class StandInNetwork : NetworkSingleton, INetworkInterstitial, INetworkRewarded
    {
        public bool IsRewardedVideoLoaded { get { return true; } }

        public void ShowRewardedVideoAd(System.Action<bool> onResult)
        {
            Debug.Log(GetType().Name + ": rewarded video watched");
            if (onResult != null) onResult(true);
        }

        public void ShowInterstitial()
        {
            Debug.Log(GetType().Name + ": interstitial shown");
        }
    }

    public class AdmobNetwork : StandInNetwork {}

    public class DordevelNetwork : StandInNetwork {}
}
