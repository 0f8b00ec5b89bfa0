using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LansaRen.Cangkulan.Model;
using UnityEngine.StandIn;
using Xunit;
using GM = LansaRen.Cangkulan.Controller.Multiplayer.GameManager;

namespace Tests
{
	/// <summary>The online game in the MultiPlayer scene: a room the guest owns, bots in the other seats.</summary>
	public class OnlineGameTests : TestGame
	{
		static T F<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(o);
		}

		GM Gm { get { return Engine.Find<GM>(); } }
		List<Card> Hand { get { return F<List<Card>>(Gm, "_myCard"); } }
		bool Done { get { return Gm != null && F<bool>(Gm, "_isGameDone"); } }
		bool MyTurn { get { return Gm != null && Gm.CurrentTurn == F<int>(Gm, "_mySeatIndex") && !Gm.IsWaitProcessDone && !Gm.IsPutCard; } }
		StandInServers.User Me { get { return Game.Store.Users[0]; } }
		string Scene { get { return UnityEngine.Application.loadedLevelName; } }

		bool CanPlay(Card c)
		{
			return c.IsBooster || Gm.IsPlayAreaEmpty || c.Type == Gm.CurrentPlayType;
		}

		/// <summary>The guest's own room, boosters bought and switched on, started: waits for the first turn.</summary>
		void StartOnline(params int[] boosters)
		{
			LansaRen.Cangkulan.Controller.Multiplayer.MenuController.IsRestartGame = false;   // statics outlive a test's engine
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
			Assert.True(RunUntil(() => Gm != null && !F<bool>(Gm, "_isWaitingReady") && MyTurn));
		}

		/// <summary>One turn: the first normal card that fits (a booster if wanted and allowed), else Cangkul.</summary>
		void Move(bool booster)
		{
			List<Card> hand = Hand;
			int i = booster != null ? hand.FindIndex(c => c.IsBooster && c.Type == CardType.Wild) : -1;
			if (booster != null && i < 0)
				i = hand.FindIndex(c => c.IsBooster);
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
			Do("call GameManager.PutCard " + i);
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
			int gems = Me.Gems;
			PlayToEnd();
			Assert.True(RunUntil(() => F<UnityEngine.GameObject>(Engine.Find<LansaRen.Cangkulan.View.Multiplayer.GameResultMultiplayerViewer>(), "_resultPanel").activeSelf, 20));
			Assert.Equal(gems == Me.Gems ? gems : Me.Gems, MyData.Instance.Gem);
			Assert.NotEqual(gems, Me.Gems);
			Do("call GameManager.RestartGame");
			Assert.True(RunUntil(() => Scene == "MainMenu" && MyData.Instance.Exp == Me.Exp && Me.Exp > 0, 10));
			Assert.Equal(Me.Level, MyData.Instance.Level);
		}

		[Fact]
		public void BoostersArePlayedOnlineWithTheTypeChoiceAndTheExchangeTarget()
		{
			StartOnline(1, 2, 3, 4);
			Assert.Equal(4, Hand.Count(c => c.IsBooster));
			Assert.Empty(Me.Boosters);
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
			Do("call NetworkController.Disconnect");
			Assert.True(RunUntil(() => Scene == "MainMenu", 5));
			Do("run 1");
			Do("call MenuController.Rejoin");
			Assert.True(RunUntil(() => Scene == "MultiPlayer" && Gm != null && !F<bool>(Gm, "_isWaitingReady"), 10));
			Assert.False(GM.IsRejoin);
			Assert.True(Hand.Count > 0);
			Assert.Equal(Hand.Count, Gm.CardOnHands[F<int>(Gm, "_mySeatIndex")]);
			PlayToEnd();
		}

		[Fact]
		public void APlayerWhoNeverActsIsPlayedWhenItsTurnRunsOut()
		{
			StartOnline();
			Assert.True(RunUntil(() => Done, 1500));
		}
	}
}
