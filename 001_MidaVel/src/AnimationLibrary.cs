/// <summary>
/// Groups resource path strings for UI animations under a nested UI class, so code such as the
/// invite popup's flying coins can refer to a constant instead of a literal path.
/// </summary>
public class AnimationLibrary
{
    public class UI
    {
        public const string CoinFly = "Animations/UI/CoinFly";
        public const string Hej = "Animations/UI/Hej";
        public const string Igen = "Animations/UI/Igen";
        public const string IngameCoinReward = "Animations/UI/IngameCoinReward";
        public const string NewAnim = "Animations/UI/NewAnim";
        public const string OK = "Animations/UI/OK";
        public const string S = "Animations/UI/SÅ";
        public const string TextUpFade = "Animations/UI/TextUpFade";
        public const string voucherCoinFlyUp = "Animations/UI/voucherCoinFlyUp";
    }
}
