using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common.Mediation.UnityAds
{
    // Client for UnityAds mediation.
    public interface IUnityAdsClient {

	    // Sets GDPR consent metadata.
	    void SetGDPRConsentMetaData(bool consent);
    }
}
