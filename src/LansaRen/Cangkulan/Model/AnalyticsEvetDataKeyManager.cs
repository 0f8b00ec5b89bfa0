/*
 * String constants used as parameter keys on analytics events. Casing is mixed: camel case up to
 * BoosterUsedKey, and Pascal case from StatusWinKey on. Keys must be copied exactly as written.
 */
namespace LansaRen.Cangkulan.Model
{
    public class AnalyticsEvetDataKeyManager
    {
        public const string TimeKey = "time";
        public const string LoginTypeKey = "loginType";

        public const string DailyLoginEvent = "dailyLogin";
        public const string DateKey = "date";

        public const string PlayerAmountKey = "playerAmount";
        public const string MinBetKey = "minBet";

        public const string BoosterUsedKey = "boosterUsed";

        public const string SkuIdKey = "skuId";
        public const string ItemIdKey = "itemId";
        public const string StatusWinKey = "StatusWin";
        public const string BoosterBoughtKey = "BoosterBought";

        public const string SeatIndexKey = "SeatIndex";

        public const string PlayGameTypeKey = "Type";
    }
}
