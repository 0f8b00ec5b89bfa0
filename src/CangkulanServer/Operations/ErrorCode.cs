/*
 * Server error codes with implicit values from 0 (WrongPassword) to 24 (ClientTimeout).
 */
namespace CangkulanServer.Operations
{
    /// <summary>
    /// Values follow member order, so inserting a member anywhere but after ClientTimeout renumbers
    /// every member below it.
    /// </summary>
    public enum ErrorCode
    {
        WrongPassword,
        ReachMaxPlayer,
        CantMoveSeat,
        CantKickPlayer,
        WrongCardType,
        CardError,
        DontHaveCard,
        NotYourTurn,
        CantBuyBooster,
        CantSetPlayerReady,
        WrongSessionID,
        InsufficientGem,
        CantUseBooster,
        CantSearchNotJoinToLobby,
        PlayerNotOnline,
        PlayerNotFound,
        PlayerRejectInvite,
        AlreadyOnline,
        NotOnline,
        PlayerAlreadyPlayingGame,
        NotInGame,
        ItemDoesntExist,
        CannotUseItem,
        AlreadyPlaying,
        ClientTimeout
    }
}
