/*
 * Hands out one lazily created wrapper per ad network, and lets callers ask any wrapper for an ad
 * format, falling back to the dummy wrapper's answer.
 */
using UnityEngine;

namespace Dordevel
{
    public class NetworkSingleton
    {
        /// <summary>
        /// When this wrapper does not implement the requested format interface, the dummy wrapper's
        /// result is returned instead.
        /// </summary>
        public INetworkInterstitial GetInterstitial() { return this as INetworkInterstitial ?? NetworksFactory.GetDummy().GetInterstitial(); }

        public INetworkRewarded GetRewarded() { return this as INetworkRewarded ?? NetworksFactory.GetDummy().GetRewarded(); }

        public INetworkNative GetNative() { return this as INetworkNative ?? NetworksFactory.GetDummy().GetNative(); }
    }

    public static class NetworksFactory
    {
        private static DummyNetwork instanceDummyNetwork;
        private static AdmobNetwork instanceAdmobNetwork;
        private static DordevelNetwork instanceDordevelAds;

        /// <summary>
        /// Admob and DordevelAds each get one cached instance, created on first request and reused
        /// afterwards; any other value gets the dummy.
        /// </summary>
        public static NetworkSingleton GetWrapperFor(AdNetwork network)
        {
            switch (network) {
                case AdNetwork.Admob:
                    return instanceAdmobNetwork ?? (instanceAdmobNetwork = new AdmobNetwork());
                case AdNetwork.DordevelAds:
                    return instanceDordevelAds ?? (instanceDordevelAds = new DordevelNetwork());
                default:
                    return GetDummy();
            }
        }

        public static NetworkSingleton GetDummy()
        {
            // lazy creation
            return instanceDummyNetwork ?? (instanceDummyNetwork = new DummyNetwork());
        }
    }
}
