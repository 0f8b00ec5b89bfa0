/*
 * Lobby event codes (GameList 252, GameListUpdate 251) and the lobby id parameter key.
 */
namespace LiteLobby.Operations
{
    public enum LiteLobbyEventCode : byte
    {
        GameList = 252,
        GameListUpdate = 251
    }

    public enum LobbyParameterKeys : byte
    {
        /// <summary>
        /// 242 is the one value in the 237 to 255 range that ParameterKey leaves unused.
        /// </summary>
        LobbyId = 242
    }
}
