using System;
using System.Collections.Generic;
using System.Linq;

namespace GoogleMobileAds.Common
{
    // A native custom template ad allowing a publisher to specify the ad components they would like to 
    // use to render their ads.
    public interface ICustomNativeTemplateClient {

	    // Returns the identifier for the template used in this native custom template ad.
	    string GetTemplateId();

	    // Returns an image asset given the name of that asset or null if there is no asset with said name.
	    byte[] GetImageByteArray(String key);

	    // Returns a list of available asset names from which GetText and GetImageByteArray can provide assets.
	    List<string> GetAvailableAssetNames();

	    // Returns a text asset given the name of that asset or null if there is no asset with said name.
	    string GetText(String key);

	    // Simulates a click on the native ad with the given asset.
	    void PerformClick(String assetName);

	    // Records an impression for this ad.
	    void RecordImpression();

    }
}
