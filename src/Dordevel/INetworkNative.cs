namespace Dordevel
{
    public interface INetworkNative
    {
    }
}
