namespace SellaVan.PHPServerConn.Base
{
    /// <summary>
    /// Base of the reward-system requests: they go to the game's server with the game's id and key.
    /// </summary>
    public abstract class RewardBaseRequest : LansaRen.PHPServerConn.Base.BaseRequest
    {
        public static string GameId;
        public static string GameKey;

        protected void PostReward<T>(string path, System.Action<T> done, params string[] fields)
            where T : LansaRen.PHPServerConn.Base.ActionResult, new()
        {
            string[] all = new string[fields.Length + 4];
            all[0] = "game_id";
            all[1] = GameId;
            all[2] = "game_key";
            all[3] = GameKey;
            fields.CopyTo(all, 4);
            PostResult(path, done, all);
        }
    }
}
