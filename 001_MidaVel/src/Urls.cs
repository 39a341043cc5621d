/*
 * Urls keeps the support, FAQ, consent, privacy policy, terms and contact web addresses as string
 * constants. Every one is marked Obsolete with the same message, so any reference to them raises a
 * build warning that points back here. Because they are const, their values are copied into the
 * code that uses them, so an edit takes effect only after that code is rebuilt.
 */
using System;
using UnityEngine;

public static class Urls
{
    #region Required Due to store acceptance credentials, either by apple or google they changed the password for the login user in the webviews.
    /// <summary>
    /// These Urls are deprecated due to PV Store Acceptance. The webview backend is now located on the backend in the /app/web/ folder.
    /// Where you can control all credentials and url data. This will make the store acceptance easier in the future.
    /// </summary>

    [Obsolete("Slowly getting deprecated. Take a look in Urls.cs for an explanation")]
    public const string FAQ = "https://support.example/support-pv/?application_id=3#faq";
    [Obsolete("Slowly getting deprecated. Take a look in Urls.cs for an explanation")]
    public const string CONSENT = "https://support.example/support-pv/?application_id=3#consent";
    [Obsolete("Slowly getting deprecated. Take a look in Urls.cs for an explanation")]
    public const string PRIVACY_POLICY = "https://support.example/support-pv/?legal_package_id=13&section=privacy-policy&lang=da";
    [Obsolete("Slowly getting deprecated. Take a look in Urls.cs for an explanation")]
    public const string TERMS_AND_CONDITIONS = "https://support.example/faq/?application_id=5&lang=da";
    [Obsolete("Slowly getting deprecated. Take a look in Urls.cs for an explanation")]
    public const string CONTACT = "https://support.example/support-pv/?application_id=3#contact-us";
    #endregion
}
