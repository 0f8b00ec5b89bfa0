/*
 * Results filled whole from the JSON answer, with IsSuccess and ErrorCode inherited. By the
 * snake_case naming, Items comes from "items" and List from "list".
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.Data
{
    public class ShopItemsActionResult : ActionResult
    {
        public ItemData[] Items;
    }

    public class LeaderboardPeriodActionResult : ActionResult
    {
        public PeriodData[] List;
    }

    public class LeaderboardActionResult : ActionResult
    {
        public LeaderboardData[] List;
    }
}
