/*
 * Value type carrying the URL for a web view popup, with static builders for the pages the popups
 * open. Every builder starts from PVSettings.AuthWebBaseURL and adds the application and plugin
 * IDs. The voucher, voucher-shop and account pages also add the partner ID and the user token. The
 * other query values are fixed in the format strings.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.Backend;
using MidaVel.PopupMediator;
using PVBackendLogic;

namespace MidaVel.PopupMediator
{
  public struct WebViewPopupVO
  {
    public string Url;

    public static string VoucherUrl (int voucherId)
    {
      // With no UserToken, the null-conditional gives null, and the literal "empty" is sent as the
      // token instead.
      string token = IdentityBackend.Instance.UserToken?.ToString();
      // {5} is placed first in the string but is the last argument, so VoucherUrl(42) yields
      // ".../voucher/?id=42&plugin=..." with the other values following in order.
      return string.Format("{0}/voucher/?id={5}&plugin={1}&application_id={2}&partner={3}&token={4}",
        PVSettings.AuthWebBaseURL,
        PVSettings.PluginID,
        PVSettings.Instance.ApplicationID,
        PVSettings.Instance.PartnerID,
        (token != null ? token : "empty"),
        voucherId
      );
    }

    public static string VoucherShopUrl()
    {
      string token = IdentityBackend.Instance.UserToken?.ToString();
      return string.Format("{0}/voucher-shop/?id=1&plugin={1}&application_id={2}&partner={3}&token={4}",
        PVSettings.AuthWebBaseURL,
        PVSettings.PluginID,
        PVSettings.Instance.ApplicationID,
        PVSettings.Instance.PartnerID,
        (token != null ? token : "empty")
      );
    }

    public static string MyAccountUrl()
    {
      string token = IdentityBackend.Instance.UserToken?.ToString();
      return string.Format("{0}/login/?plugin={1}&application_id={2}&partner={3}&token={4}",
        PVSettings.AuthWebBaseURL,
        PVSettings.PluginID,
        PVSettings.Instance.ApplicationID,
        PVSettings.Instance.PartnerID,
        (token != null ? token : "empty")
      );
    }

    public static string FAQUrl()
    {
      // The FAQ and consent URLs differ only in the fragment after #.
      return string.Format("{0}/support-pv/?plugin={1}&application_id={2}#faq",
        PVSettings.AuthWebBaseURL,
        PVSettings.PluginID,
        PVSettings.Instance.ApplicationID
      );
    }

    public static string ConsentUrl()
    {
      return string.Format("{0}/support-pv/?plugin={1}&application_id={2}#consent",
        PVSettings.AuthWebBaseURL,
        PVSettings.PluginID,
        PVSettings.Instance.ApplicationID
      );
    }

    public static string PrivacyUrl()
    {
      // The argument order here is ApplicationID, then PluginID, matching where {1} and {2} sit in
      // this string.
      return string.Format("{0}/support-pv/?legal_package_id=13&section=privacy-policy&lang=da&application_id={1}&plugin={2}",
        PVSettings.AuthWebBaseURL,
        PVSettings.Instance.ApplicationID,
        PVSettings.PluginID);
    }

    public static string TermsUrl()
    {
      return string.Format("{0}/faq/?application_id={1}&plugin={2}&lang=da",
        PVSettings.AuthWebBaseURL,
        PVSettings.Instance.ApplicationID,
        PVSettings.PluginID
      );
    }

    public static string ContactUrl()
    {
      return string.Format("{0}/support-pv/?application_id={1}&plugin={2}#contact-us",
        PVSettings.AuthWebBaseURL,
        PVSettings.Instance.ApplicationID,
        PVSettings.PluginID
      );
    }
  }
}
