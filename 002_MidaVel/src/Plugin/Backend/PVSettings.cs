/*
 * The plug-in's settings: the game's application and partner ids and game server, made once by the
 * game at start, and the fixed addresses and values the plug-in uses.
 */
namespace MidaVel.Plugin.Backend
{
    public class PVSettings
    {
        /// <summary>Seconds before a request to the game server gives up.</summary>
        public static int NetworkTimeout = 10;
        /// <summary>The legal packages (terms, policy, consent) a user must have accepted.</summary>
        public static int[] LegalPackageIDs = { 13 };
        public static string AuthWebBaseURL = "https://www.voucher-portal.example";
        public static string PluginID = "ordsuppe";
        public static string VoucherDataURL = "https://vouchers.example/vouchers.json";

        public static PVSettings Instance { get; private set; }

        public int ApplicationID { get; private set; }
        public int PartnerID { get; private set; }
        public string GameBackendBaseURL { get; private set; }

        public static PVSettings CreateInstance(int applicationId, int partnerId, string gameBackendBaseUrl)
        {
            Instance = new PVSettings
            {
                ApplicationID = applicationId,
                PartnerID = partnerId,
                GameBackendBaseURL = gameBackendBaseUrl
            };
            return Instance;
        }
    }
}
