/*
 * Picks the AdMob app id or ad unit id for the running platform from the IdStrings tables. Android
 * and iPhone are handled, and every other platform, including the editor, gets a fixed marker
 * string instead of an id.
 */
using UnityEngine;

namespace SolleTo
{
    public class AdmobIds
    {
        public static string GetAdUnitId(PVAdService.AdFormat format)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                // Indexing throws KeyNotFoundException for a format with no entry in the table,
                // such as NativeAd.
                return IdStrings.adUnits_android[format];
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return IdStrings.adUnits_ios[format];
            }
            else
            {
                return "unexpected platform";
            }
        }

        public static string GetAdmobAppId()
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                return IdStrings.appId_android;
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                return IdStrings.appId_ios;
            }
            else
            {
                return "unexpected_platform";
            }
        }
    }
}
