// Stands in for the game server's per-user data (boosters, items, bot type, running game) beside the shared User.
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace StandInServers
{
	public partial class User
	{
		public List<int> Boosters = new List<int>();   // CardEffect values bought; one is used up by the game it is switched on for
		public int CardSleeveID = -1, TableBackgroundID = -1;
		public int BotType;
		public int WinStreak;
		[JsonIgnore] public GameServer.Game InGame;                 // the game the user was dealt into, until it sees the end or leaves on purpose
	}
}
