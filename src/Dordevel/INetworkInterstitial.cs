namespace Dordevel
{
    public interface INetworkInterstitial
    {
        void ShowInterstitial();
    }
}
