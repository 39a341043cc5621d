/*
 * Gender values with Unknown first, so an unset field defaults to Unknown.
 */
namespace GoogleMobileAds.Api
{
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
