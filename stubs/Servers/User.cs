// Stands in for a player row of the game's servers (core fields shared by the back-end and the game server stand-ins).
namespace StandInServers
{
    public partial class User
    {
        public int Id;
        public string Name;
        public string FacebookId;
        public string GuestKey;
        public string SessionId;
        public int Gems;
        public int Exp;
        public int Level;
        public int Win;
        public int Lose;
    }
}
