namespace Dordevel
{
    public enum AdNetwork
    {
        Admob,
        DordevelAds
    }
}
