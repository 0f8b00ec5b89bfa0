using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaRen.Cangkulan.Model;
using UnityEngine.StandIn;
using Xunit;
using GM = LansaRen.Cangkulan.Controller.Multiplayer.GameManager;
using MC = LansaRen.Cangkulan.Controller.Multiplayer.MenuController;
using OperationCode = Cangkulan.Photon.Enums.OperationCode;
using P = Cangkulan.Photon.Enums.ParameterCode;

namespace Tests
{
	/// <summary>The online game in the MultiPlayer scene: a room the guest owns, bots in the other seats.</summary>
	public class OnlineGameTests : TestGame
	{
		static T F<T>(object o, string name)
		{
			System.Type t = o.GetType();
			while (t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static) == null)
				t = t.BaseType;
			return (T)t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(o);
		}

		GM Gm { get { return Engine.Find<GM>(); } }
		List<Card> Hand { get { return F<List<Card>>(Gm, "_myCard"); } }
		bool Done { get { return Gm != null && F<bool>(Gm, "_isGameDone"); } }
		bool MyTurn { get { return Gm != null && Gm.CurrentTurn == F<int>(Gm, "_mySeatIndex") && !Gm.IsWaitProcessDone && !Gm.IsPutCard; } }
		StandInServers.User Me { get { return Game.Store.Users[0]; } }
		string Scene { get { return UnityEngine.Application.loadedLevelName; } }

		/// <summary>Statics outlive a test's engine: a test that ends mid-way must not leave a rejoin, restart or level-up behind.</summary>
		public override void Dispose()
		{
			MC.IsRestartGame = false;
			GM.IsRejoin = GM.IsLevelup = false;
			base.Dispose();
		}

		T Shown<T>(string field) where T : UnityEngine.Component { return Engine.Find<T>() == null ? null : F<UnityEngine.GameObject>(Engine.Find<T>(), field).activeSelf ? Engine.Find<T>() : null; }

		bool CanPlay(Card c)
		{
			return c.IsBooster || Gm.IsPlayAreaEmpty || c.Type == Gm.CurrentPlayType;
		}

		int seed = 7;

		/// <summary>The guest's own room, boosters bought and switched on, started: waits for the first turn.</summary>
		void StartOnline(params int[] boosters)
		{
			Engine.Seed(seed);   // the deal and the bots' plays
			StartAsGuest();
			lock (Game.Store.Lock)
				Me.Gems += 30000;
			Do("call MenuController.JoinLobby");
			Do("run 2");
			Do("call MenuController.CreateRoom");
			Do("run 2");
			foreach (int b in boosters)
			{
				Do("call MenuController.BuyBooster " + b);
				Do("run 0.5");
				Do("call MenuController.BuyBooster " + b);
				Do("run 0.5");
			}
			Do("call MenuController.StartGame");
			Assert.True(RunUntil(() => UnityEngine.PlayerPrefs.GetInt("InGame") == 1, 5));
			// Saved at once: a game killed from here on still gets its rejoin check at the next start.
			Assert.Contains("\"InGame\":1", System.IO.File.ReadAllText(System.IO.Path.Combine(DataDir, "PlayerPrefs.json")));
			Assert.True(RunUntil(() => Gm != null && !F<bool>(Gm, "_isWaitingReady") && MyTurn));
		}

		/// <summary>One turn: the first normal card that fits, else a booster, else Cangkul; keep plays the booster
		/// at once on an empty table (where it takes the type chosen) and otherwise only when nothing else fits.</summary>
		void Move(bool keep)
		{
			List<Card> hand = Hand;
			int i = keep && Gm.IsPlayAreaEmpty ? hand.FindIndex(c => c.IsBooster) : -1;
			if (i < 0)
				i = hand.FindIndex(c => !c.IsBooster && CanPlay(c));
			if (i < 0)
				i = hand.FindIndex(CanPlay);
			if (i < 0)
			{
				Do("call GameManager.DrawCard");
				RunUntil(() => Done || !MyTurn || Hand.Any(CanPlay), 10);
				Do("run 2");   // the draw's animation
				return;
			}
			bool chooseType = hand[i].IsBooster && Gm.IsPlayAreaEmpty;
			CardType type = hand[i].Type;
			Drag(i);
			if (chooseType)
			{
				Assert.True(RunUntil(() => Gm.SelectTypePanel.activeSelf, 5));
				Do("call GameManager.ChooseType " + (int)Hand.First(c => !c.IsBooster).Type);
				Chosen++;
			}
			if (type == CardType.Exchange)
			{
				Do("run 0.5");
				F<LansaRen.Cangkulan.View.ExchangeViewer>(Gm, "_exchangeViewManager").ExchangeButton[1].onClick.Invoke();
			}
			Do("run 0.5");
		}

		int Chosen;

		void PlayToEnd(bool boosters = false)
		{
			for (int turns = 0; turns < 300 && RunUntil(() => Done || MyTurn, 60) && !Done; turns++)
				Move(boosters);
			Assert.True(Done);
		}

		[Fact]
		public void AWholeGameAgainstTheBotsEndsWithTheResultAndTheServersGems()
		{
			StartOnline();
			Assert.Equal(7, Hand.Count);
			Assert.Equal(-1, (int)GM.SelectedBackground);   // nothing equipped: the default table
			int gems = Me.Gems;
			PlayToEnd();
			Assert.True(RunUntil(() => F<UnityEngine.GameObject>(Engine.Find<LansaRen.Cangkulan.View.Multiplayer.GameResultMultiplayerViewer>(), "_resultPanel").activeSelf, 20));
			Assert.Equal(gems == Me.Gems ? gems : Me.Gems, MyData.Instance.Gem);
			Assert.NotEqual(gems, Me.Gems);
			Do("call GameManager.RestartGame");
			Assert.True(RunUntil(() => Scene == "MainMenu" && !MC.IsRestartGame && MyData.Instance.Exp == Me.Exp && Me.Exp > 0, 10));
			Assert.Equal(Me.Level, MyData.Instance.Level);
		}

		[Fact]
		public void TheOwnersEquippedTableAndSleeveStayChosenInTheRoomAndDressTheOnlineGame()
		{
			StartAsGuest();
			lock (Game.Store.Lock)
				Game.Store.ItemsOf(Me.Id)[1] = Game.Store.ItemsOf(Me.Id)[3] = 1;   // Green Table and Red Sleeve owned
			Do("call MenuController.OpenShopWindow 0");
			Do("run 2");
			TapText("Green Table");   // owned: the use button
			Do("call ShopWindowViewer.OpenTab 1");
			TapText("Red Sleeve");
			Do("run 1");
			Do("call MenuController.JoinLobby");
			Do("run 2");
			Do("call MenuController.CreateRoom");
			Do("run 2");
			Assert.Equal("1", Print("MyData.SelectedTable"));
			Assert.Equal("3", Print("MyData.SelectedSleeve"));
			Do("call MenuController.StartGame");
			Assert.True(RunUntil(() => Gm != null && !F<bool>(Gm, "_isWaitingReady")));
			Assert.Equal(1, (int)GM.SelectedBackground);
			Assert.Equal(3, (int)GM.SelectedSleeve);
		}

		[Fact]
		public void OnlyTheLastBoosterSwitchedOnIsDealtAndPlayedWithTheTypeChoiceAndTheExchangeTarget()
		{
			seed = 4;   // a deal where the player leads an empty table before the booster is all that fits
			StartOnline(1, 3);   // the wild on, then the exchange: the wild goes off
			Assert.Equal(new[] { CardType.Exchange }, Hand.Where(c => c.IsBooster).Select(c => c.Type));
			Assert.Equal(new[] { 1 }, Me.Boosters);   // the wild is kept for a later game
			for (int turns = 0; turns < 100 && Hand.Any(c => c.IsBooster) && RunUntil(() => Done || MyTurn, 60) && !Done; turns++)
				Move(true);
			Assert.True(Chosen > 0);
			Assert.DoesNotContain(Hand, c => c.IsBooster);
		}

		[Fact]
		public void RejoinPutsTheDroppedPlayerBackIntoItsRunningGame()
		{
			StartOnline();
			Move(false);
			DropAndRejoin();
			Assert.True(Hand.Count > 0);
			Assert.Equal(Hand.Count, Gm.CardOnHands[F<int>(Gm, "_mySeatIndex")]);
			// Again when the round starts on the guest's lead: every card may open it.
			for (int turns = 0; turns < 300 && RunUntil(() => Done || MyTurn, 60) && !Done && !Gm.IsPlayAreaEmpty; turns++)
				Move(false);
			Assert.True(MyTurn && Gm.IsPlayAreaEmpty);
			DropAndRejoin();
			Assert.True(RunUntil(() => MyTurn, 5));
			var handlers = ((LansaRen.Cangkulan.View.PlayerCardsViewer)Gm.PlayerCardView[0]).Cards.Select(o => o.GetComponent<LansaRen.Cangkulan.Controller.DragCardHandler>()).ToList();
			Assert.All(handlers, h => Assert.True(h.enabled));
			int count = Hand.Count;
			Do("drag 0");
			Assert.True(RunUntil(() => Hand.Count == count - 1, 5));
			PlayToEnd();
		}

		void DropAndRejoin()
		{
			Do("call NetworkController.Disconnect");
			Assert.True(RunUntil(() => Scene == "MainMenu", 5));
			Do("run 1");
			Do("call MenuController.Rejoin");
			Assert.True(RunUntil(() => Scene == "MultiPlayer" && Gm != null && !F<bool>(Gm, "_isWaitingReady"), 10));
			Assert.False(GM.IsRejoin);
		}

		/// <summary>Seat 3 in another's room (the owner in seat 2 leaves at the start, an idle player in seat 1): a rejoin while
		/// seat 1 waits, after seats 2, 3 and 0 have played, in round 0 and in a later round, lays the open cards out again.</summary>
		[Fact]
		public void RejoinBehindTheLeadersSeatLaysTheOpenCardsOut()
		{
			Engine.Seed(seed);
			StartAsGuest();
			var owner = new SecondPlayer(Game.ServerUrl);
			var idle = new SecondPlayer(Game.ServerUrl);
			using (owner)
			using (idle)
			{
				Assert.True(RunUntil(() => owner.Last(OperationCode.GetID) != null && idle.Last(OperationCode.GetID) != null, 5));
				owner.Join("r", new System.Collections.Hashtable { { (byte)P.GameName, "R" }, { (byte)P.Bet, 50 }, { (byte)P.Password, "" }, { (byte)P.MaxPlayer, 3 } }, 2);
				idle.Join("r", null, 1);
				Do("call MenuController.JoinLobby");
				Do("run 2");
				Do("call MenuController.JoinGame r");
				MC menu = Engine.Find<MC>();
				Assert.True(RunUntil(() => menu.IsInGameRoom, 5));
				Do("run 1");
				menu.SitHereButton[menu.GetViewIndexBaseDataIndex(3)].onClick.Invoke();
				Assert.True(RunUntil(() => menu.MySeatIndex == 3 && menu.TextOnReadyOrStartButton.text == "Ready", 5));
				menu.ReadyOrStartButton.onClick.Invoke();
				Assert.True(RunUntil(() => menu.TextOnReadyOrStartButton.text == "Cancel", 5));
				idle.Ready(true);
				Do("run 1");
				owner.Send(OperationCode.StartGame);
				Assert.NotNull(idle.Await((byte)Cangkulan.Controller.NetworkPeer.OperationCodeResponse.StartGame));
				idle.Send(OperationCode.InGamePeer, 241, true);
				owner.Leave();
				for (int rejoins = 0; rejoins < 2; )
				{
					Assert.True(RunUntil(() => Done || MyTurn || Behind(rejoins > 0), 60));
					Assert.False(Done);
					if (MyTurn)
					{
						Move(false);
						continue;
					}
					DropAndRejoin();
					Assert.Equal(rejoins == 0 ? 1 : 0, Gm.FirstPlayAreaViewer.PlayerAreaCards.Count);
					Assert.Equal(3, Gm.PlayAreaViewer.Sum(v => v.PlayerAreaCards.Count));
					rejoins++;
				}
			}
		}

		/// <summary>Seat 1's turn, seats 2, 3 and 0 having played this round (round 0: after the deck's card).</summary>
		bool Behind(bool laterRound)
		{
			lock (Game.Store.Lock)
			{
				StandInServers.GameServer.Game g = Me.InGame;
				return g != null && g.Dealt && g.Turn == 1 && (laterRound ? g.Round > 0 && g.Table.Count == 3 : g.Round == 0 && g.Table.Count == 4);
			}
		}

		[Fact]
		public void TakingTheOpenCardsInRoundZeroTakesTheDecksCardOffTheTable()
		{
			seed = 1;   // the guest, who leads, has no card of the open card's type
			StartOnline();
			lock (Game.Store.Lock)
				Me.InGame.Deck.Clear();   // nothing left to draw: the Cangkul takes the table
			Do("call GameManager.DrawCard");
			Assert.True(RunUntil(() => Hand.Count == 8 && MyTurn, 10));
			Assert.Empty(Gm.FirstPlayAreaViewer.PlayerAreaCards);
		}

		[Fact]
		public void APlayerWhoNeverActsIsPlayedWhenItsTurnRunsOut()
		{
			StartOnline();
			Assert.True(RunUntil(() => Done, 1500));
		}

		[Fact]
		public void ExitGameAsksFirstAndLeavingGivesTheSeatToTheServer()
		{
			StartOnline();
			StandInServers.GameServer.Game g = Me.InGame;
			Do("call GameManager.ExitGame");
			Assert.NotNull(Shown<GM>("_warningLeaveGameNotification"));
			Do("call GameManager.CancelExitGame");
			Do("run 1");
			Assert.Null(Shown<GM>("_warningLeaveGameNotification"));
			Assert.Equal("MultiPlayer", Scene);
			Do("call GameManager.ExitGame");
			Do("call GameManager.AcceptExitGame");
			Assert.True(RunUntil(() => Scene == "MainMenu", 10));
			Assert.True(g.Over);   // nobody is left to wait for: the server plays all seats to the end at once
			Assert.True(RunUntil(() => MyData.Instance.Gem == Me.Gems, 2));
			Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("InGame"));
		}

		/// <summary>Drops the connection mid-game: back in MainMenu, offered the rejoin.</summary>
		StandInServers.GameServer.Game DropOut()
		{
			StartOnline();
			StandInServers.GameServer.Game g = Me.InGame;
			Do("call NetworkController.Disconnect");
			Assert.True(RunUntil(() => Scene == "MainMenu" && Shown<MC>("_rejoinNotification") != null, 5));
			return g;
		}

		[Fact]
		public void CancelRejoinGivesTheGameUp()
		{
			StandInServers.GameServer.Game g = DropOut();
			Do("call MenuController.CancelRejoin");
			Assert.True(RunUntil(() => g.Over, 3));   // the seat no longer waits for its player's turns to run out
			Assert.Null(Me.InGame);
			Assert.Equal("MainMenu", Scene);
			Assert.True(RunUntil(() => MyData.Instance.Gem == Me.Gems, 2));
		}

		[Fact]
		public void ARejoinIntoAGameThatEndedWhileAwayIsReported()
		{
			StandInServers.GameServer.Game g = DropOut();
			Assert.True(RunUntil(() => g.Over, 1500));
			Do("call MenuController.Rejoin");
			Assert.True(RunUntil(() => F<UnityEngine.UI.Text>(Engine.Find<LansaRen.Cangkulan.Controller.Menu.WarningNotificationManager>(), "_warningMessage").text == "Rejoin gagal, game telah selesai", 5));
			Assert.False(GM.IsRejoin);
			Assert.Equal("MainMenu", Scene);
		}

		[Fact]
		public void AGameThatEndsWhileTheRejoinerLoadsItIsReportedThere()
		{
			StandInServers.GameServer.Game g = DropOut();
			Do("call MenuController.Rejoin");
			Assert.True(RunUntil(() => Scene == "MultiPlayer", 5));
			lock (Game.Store.Lock)
				typeof(StandInServers.GameServer).GetMethod("Finish", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Game.GameServer, new object[] { g, g.Seats[1] });
			Assert.True(RunUntil(() => Shown<GM>("_rejoinGameIsDonePanel") != null, 5));
			Do("run 2");   // the interstitial has loaded: confirming goes to MainMenu without a word to the server
			Do("call GameManager.ConfirmGameIsDone");
			Assert.True(RunUntil(() => Scene == "MainMenu", 5));
			Assert.Equal(0, UnityEngine.PlayerPrefs.GetInt("InGame"));
			Assert.DoesNotContain(g.Room.Actors, a => a.User == Me);   // the server no longer holds the seat
			Assert.True(RunUntil(() => MyData.Instance.Gem == Me.Gems, 2));
		}

		[Fact]
		public void ChatEmoticonAndQuickChatReachTheOtherSeats()
		{
			Engine.Seed(7);
			StartAsGuest();
			Do("call MenuController.JoinLobby");
			Do("run 2");
			Do("call MenuController.CreateRoom");
			Do("run 2");
			using (var other = new SecondPlayer(Game.ServerUrl))
			{
				other.JoinLobby();
				other.Join("Guest");
				Do("run 1");
				other.Ready(true);
				Do("run 1");
				Do("call MenuController.StartGame");
				Assert.NotNull(other.Await((byte)Cangkulan.Controller.NetworkPeer.OperationCodeResponse.StartGame));
				other.Send(Cangkulan.Photon.Enums.OperationCode.InGamePeer, 241, true);
				Assert.True(RunUntil(() => Gm != null && !F<bool>(Gm, "_isWaitingReady")));
				Do("set ChatManager.MessageField halo");
				Do("call ChatManager.SendChat");
				Engine.Find<LansaRen.Cangkulan.Controller.EmoticonManager>().SendEmoticonAction(2);
				Engine.Find<LansaRen.Cangkulan.Controller.QuickChatManager>().SendQuickChatAction(1);
				Do("run 0.2");
				Assert.Equal(new[] { "halo", "2", "1" }, new[] { Cangkulan.Photon.Enums.OperationCode.Chat, Cangkulan.Photon.Enums.OperationCode.Emot, Cangkulan.Photon.Enums.OperationCode.QuickChat }
					.Select(c => other.Last(c).Parameters[(byte)Cangkulan.Photon.Enums.ParameterCode.Messages].ToString()));
				other.Chat("apa kabar");
				Assert.True(RunUntil(() => Gm.PlayerChatView.Any(v => v.ChatPanel.activeSelf && v.chatText.text == "apa kabar"), 3));
			}
		}
	}
}
