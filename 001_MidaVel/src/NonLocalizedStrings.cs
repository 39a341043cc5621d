/*
 * Danish texts that are not run through localisation.
 */
namespace MidaVel
{
    public static class NonLocalizedStrings
    {
        public const string IAPShopHeader = "Butik";
    }
}
