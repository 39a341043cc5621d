/*
 * Declares the callback that reports whether validating a native ad handler succeeded.
 */
namespace AudienceNetwork
{
    public delegate void FBNativeAdHandlerValidationCallback(bool success);
}
