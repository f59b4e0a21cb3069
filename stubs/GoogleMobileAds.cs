// Stand-in for the Google Mobile Ads SDK: only the namespace, which a using directive names.
namespace GoogleMobileAds.Api
{
}
