/*
 * Plain data types for the lobby and for match results. Room describes one listed room with its
 * gem value, level, password and playing flag. GameResult groups one ActorResult per player with
 * the winner and a win streak. Other code fills these fields.
 */
using System;
namespace Cangkulan.Controller
{
	public class ActorResult{
		public int ActorNumber;
		public string ActorName=string.Empty;
		public string FBID=string.Empty;
		public int LoseGem;
		public int LoseGemPenalty;
		public int GetGem;
		public int GetGemBonus;
		public int GetExp;
	}
	public class GameResult
	{
		public ActorResult WinnerActor;
		public int WinStreak;
		public System.Collections.Generic.List<ActorResult> Actors=new System.Collections.Generic.List<ActorResult>();
	}
	[Serializable]
	public class Room
	{
		//data from server side
		public string RoomID;
		public string RoomName;
		public int PlayerCount;
		public string Password;

		public int Gem;
		public int Level;
		public bool IsPlaying;
		public string FBID;

		public Room(string roomId,string roomName,int playerCount,string password,int gem, int level, bool isPlaying, string fbID){
			this.RoomID=roomId;
			this.RoomName=roomName;
			this.PlayerCount=playerCount;
			this.Password=password;
			this.Gem=gem;
			this.Level=level;
			this.IsPlaying=isPlaying;
			this.FBID=fbID;
		}
		/// <summary>
		/// True for any non-null, non-empty password; whitespace alone counts as set.
		/// </summary>
		public bool IsPassword{ get{ return !string.IsNullOrEmpty (Password); } }
	}
}
