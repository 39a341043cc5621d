/// <summary>
/// Holds the string keys for sound effects and music tracks, grouped into Sounds and Music, so
/// SoundManager calls such as PlaySound and PlayMusic use constants instead of literals.
/// </summary>
public class SoundNames
{

    public class Sounds
    {
        public const string ButtonClick = "ButtonClick";
        public const string CoinPling = "CoinPling";
        public const string OpenShop = "OpenShop";
        public const string Alert = "Alert";
        public const string PopupIn = "PopupIn";
        public const string PopupOut = "PopupOut";
        public const string TouchLetter = "TouchLetter";
        public const string UntouchLetter = "UntouchLetter";
        public const string SolvedLetter = "SolvedLetter";
        public const string GameWon = "GameWon";
        public const string Shuffle = "Shuffle";
        public const string Hint = "Hint";
        /// <summary>
        /// In the string values of the crouton constants, an underscore comes before the final
        /// letter, which the identifiers leave out.
        /// </summary>
        public const string CroutonPop1B = "CroutonPop1_B";
        public const string CroutonPop2I = "CroutonPop2_I";
        public const string CroutonPop3L = "CroutonPop3_L";
        public const string CroutonPop4K = "CroutonPop4_K";
        public const string CroutonPop5A = "CroutonPop5_A";
        public const string CoinShort = "CoinShort";
    }

    public class Music
    {
        public const string IngameLoop = "IngameLoop";
        public const string MelririxLoop = "MelririxLoop";
    }
}
