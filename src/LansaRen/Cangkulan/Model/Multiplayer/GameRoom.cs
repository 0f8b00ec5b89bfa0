/*
 * Client copy of one room listing, made by copying each field of a Room in the constructor. Limit
 * fixes 4 players per room; CurrentPlayerAmount is not checked against it here.
 */
namespace LansaRen.Cangkulan.Model.Multiplayer
{
    public class GameRoom
    {
        public const int Limit = 4;

        public string RoomId;
        public bool IsPassword;
        public string Name;
        public int CurrentPlayerAmount;
        public int Gems;
        public bool IsPlaying;
        public string FBID;

        public GameRoom(global::Cangkulan.Controller.Room room)
        {
            this.RoomId = room.RoomID;
            this.IsPassword = room.IsPassword;
            this.Name = room.RoomName;
            this.CurrentPlayerAmount = room.PlayerCount;
            this.Gems = room.Gem;
            this.IsPlaying = room.IsPlaying;
            this.FBID = room.FBID;
        }
    }
}
