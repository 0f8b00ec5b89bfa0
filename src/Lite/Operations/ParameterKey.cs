/*
 * Byte keys for operation parameters, from 237 to 255.
 */
namespace Lite.Operations
{
    public enum ParameterKey : byte
    {
        SuppressRoomEvents = 237,
        GroupsForAdd = 238,
        GroupsForRemove = 239,
        Group = 240,
        /// <summary>
        /// The numbering skips 242, the value LobbyParameterKeys.LobbyId uses.
        /// </summary>
        DeleteCacheOnLeave = 241,
        /// <summary>
        /// Flush is 243, so the 242 gap sits between it and DeleteCacheOnLeave.
        /// </summary>
        Flush = 243,
        Code = 244,
        Data = 245,
        ReceiverGroup = 246,
        Cache = 247,
        GameProperties = 248,
        ActorProperties = 249,
        Broadcast = 250,
        Properties = 251,
        Actors = 252,
        TargetActorNr = 253,
        ActorNr = 254,
        GameId = 255
    }
}
