/*
 * Plays single-player games against three bots. StartSingle logs in as a guest, seeds the engine
 * so that the deal repeats for a given seed, and waits for the first table card. Tests then
 * rewrite hands and the deck in the models directly and play seat 0 through drags or drag
 * handlers. OwnersTurn gates every play of seat 0. Each result is read back from the game's models
 * and private view fields.
 */
using System.Linq;
using System.Reflection;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Cangkulan.Controller;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// The single-player game against the three bots, from MainMenu's StartSingleGame.
	public class SinglePlayerTests : TestGame
	{
		/// <summary>
		/// Looked up on each use, because PlayAgain replaces the GameManager.
		/// </summary>
		GameManager Gm => Engine.Find<GameManager>();
		GameFlow Flow => Gm.Flow;
		bool ResultShown => Field<GameObject>(Engine.Find<GameResultSingleplayerViewer>(), "_panel").activeSelf;
		/// <summary>
		/// In the menu means both the scene is MainMenu and the network state is back on the lobby.
		/// </summary>
		bool InMenu => Application.loadedLevelName == "MainMenu" && NetworkController.Instance.State == NetworkController.NetworkState.OnLobby;

		/// <summary>
		/// Without DeclaredOnly this finds public fields of any level and the runtime type's own
		/// non-public fields, but not a base class's private ones.
		/// </summary>
		static T Field<T>(object target, string name) =>
			(T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

		void StartSingle(int seed)
		{
			StartAsGuest();
			// Seeded after login and before the game starts, so the seed decides the deal.
			Engine.Seed(seed);
			Do("call MenuController.StartSingleGame");
			// Waits for the first table card, which marks the deal as done.
			Assert.True(RunUntil(() => Gm != null && Gm.PlayAreaModel != null && Gm.PlayAreaModel.FirstPlayDeck != null));
		}

		// Runs until seat 0 may play (its own time running).
		bool OwnersTurn(float seconds = 120) => RunUntil(() => Gm.CurrentTurn == 0 && !Flow.HasOwnerPutCard && !Flow.IsWaitProcessDone
			&& !Flow.IsDrawCard && Flow.CurrentTime > 0 && Flow.CurrentTime < 19.9f, seconds);

		/// <summary>
		/// A short builder used by the tests' card lists.
		/// </summary>
		static Card C(CardType type, CardNumber number) => new Card(type, number);

		/// <summary>
		/// Rewrites only the model's cards. For seat 0, tests then call CreateOwnerCardView so the
		/// shown hand matches.
		/// </summary>
		void Arrange(int seat, params Card[] cards)
		{
			Gm.PlayerModels[seat].Cards.Clear();
			foreach (Card card in cards)
				Gm.PlayerModels[seat].AddCard(card);
		}

		void Play(Card card)
		{
			// The card can leave the hand only on the owner's turn.
			Assert.True(OwnersTurn());
			Drag(Gm.PlayerModels[0].Cards.IndexOf(card));
			// Passes once the played card has left the model's hand, within 5 s.
			Assert.True(RunUntil(() => !Gm.PlayerModels[0].Cards.Contains(card), 5));
		}

		/// <summary>
		/// One entry per card object in seat 0's view. Group objects may have no handler, so
		/// entries can be null.
		/// </summary>
		DragCardHandler[] Handlers => ((PlayerCardsViewer)Gm.PlayerCardView[0]).Cards.Select(o => o.GetComponent<DragCardHandler>()).ToArray();

		/// <summary>
		/// Single throws if no enabled handler, or more than one, maps to the card's model index.
		/// </summary>
		DragCardHandler HandlerOf(Card card) => Handlers.Single(h => h != null && h.enabled && h.IndexObject == Gm.PlayerModels[0].Cards.IndexOf(card));

		// By hand: a drop below the start only puts the card back.
		static void DragDown(DragCardHandler drag)
		{
			drag.OnBeginDrag(null);
			// Set before OnDrag so the drag reads a position 200 units below where it started.
			Input.mousePosition = drag.StartPosition + new Vector3(0, -200, 0);
			drag.OnDrag(null);
			drag.OnEndDrag(null);
		}

		void ChooseType(CardType type)
		{
			// The suit panel opens only after a wild-type card has been played.
			Assert.True(RunUntil(() => Flow.SelectTypePanel.activeSelf, 10));
			Do("call GameFlow.ChooseType " + (int)type);
			Assert.True(RunUntil(() => !Flow.SelectTypePanel.activeSelf, 5));
			// The chosen suit becomes the lead the next plays must follow.
			Assert.Equal(type, Gm.PlayAreaModel.CurrentPlayType);
		}

		[Fact]
		public void AWholeGameRunsToTheWinnerPanel()
		{
			// Seed 11 deals seven cards to each of the four seats.
			StartSingle(11);
			Assert.All(Gm.PlayerModels, p => Assert.Equal(7, p.Cards.Count));
			Card open = Gm.PlayAreaModel.FirstPlayDeck;
			// The opening card is never a booster and is numbered Two to Ten. Its suit is the
			// lead.
			Assert.InRange(open.Number, CardNumber.Two, CardNumber.Ten);
			Assert.False(open.IsBooster);
			Assert.Equal(open.Type, Gm.PlayAreaModel.CurrentPlayType);

			// By hand: only a card of the lead suit or a booster has its drag handler enabled.
			Assert.True(OwnersTurn());
			var hand = Gm.PlayerModels[0].Cards;
			// The enabled flags match, card by card, whether the card follows the lead or is a
			// booster.
			Assert.Equal(hand.Select(c => c.IsBooster || c.Type == open.Type), Handlers.Select(h => h.enabled));
			// The deal leaves at least one card that cannot be played, which the drag refusal
			// below needs.
			Assert.Contains(false, Handlers.Select(h => h.enabled));
			Card chosen = hand.First(c => c.IsBooster || c.Type == open.Type);
			DragCardHandler drag = HandlerOf(chosen);
			DragDown(drag);
			Do("run 1");
			Assert.Equal(7, hand.Count);
			// The dragged card returned to its start position and the hand kept all seven.
			Assert.Equal(drag.StartPosition, drag.transform.position);
			int wrongSuit = Handlers.ToList().FindIndex(h => !h.enabled);
			Assert.Equal("card " + wrongSuit + " can't be dragged now", Game.Execute("drag " + wrongSuit));
			Assert.Equal(7, hand.Count);
			Drag(hand.IndexOf(chosen));
			Assert.True(RunUntil(() => hand.Count == 6, 5));
			// Seat 0's area on the table holds just the played card.
			Assert.Same(chosen, Gm.PlayAreaModel.PlayDeck[0].Single());

			// Left alone from here: seat 0 plays itself when its 20 s run out.
			Assert.True(RunUntil(() => ResultShown, 3000));
			// The game ends on the winner's turn, so CurrentTurn gives the winning seat.
			Player winner = Gm.PlayerModels[Gm.CurrentTurn];
			Assert.Empty(winner.Cards);
			var view = Engine.Find<GameResultSingleplayerViewer>();
			Assert.Equal(winner.Name + " Menang", Field<Text>(view, "_winnerGameText").text);
			Text[] ranking = Field<Text[]>(view, "_winnerRangkingText");
			// Ranking runs round the table from the winner. For example, winner seat 2 gives seats
			// 2, 3, 0 and 1.
			Assert.Equal(Enumerable.Range(0, 4).Select(i => Gm.PlayerModels[(Gm.CurrentTurn + i) % 4].Name), ranking.Select(t => t.text));
		}

		[Fact]
		public void BoostersWildAddRoundExchangeAndBalance()
		{
			StartSingle(11);
			CardType lead = Gm.PlayAreaModel.CurrentPlayType;
			Card wild = C(CardType.Wild, CardNumber.Booster), wild2 = C(CardType.Wild, CardNumber.Booster), addRound = C(CardType.AddRound, CardNumber.Booster),
				exchange = C(CardType.Exchange, CardNumber.Booster), balance = C(CardType.Balance, CardNumber.Booster), diamond = C(CardType.Diamond, CardNumber.Two);
			// Seat 0 gets eight cards: four boosters and four diamonds.
			Arrange(0, wild, wild2, addRound, exchange, diamond, C(CardType.Diamond, CardNumber.Three), C(CardType.Diamond, CardNumber.Nine), C(CardType.Diamond, CardNumber.Ten));
			Gm.CreateOwnerCardView();
			Arrange(2, balance, C(CardType.Diamond, CardNumber.Four), C(CardType.Diamond, CardNumber.Five), C(CardType.Diamond, CardNumber.Six), C(lead, CardNumber.Seven), C(lead, CardNumber.Eight));
			// Boosters are taken from the other seats and from the deck, so only the arranged ones
			// are played.
			Gm.PlayerModels[1].Cards.RemoveAll(c => c.IsBooster);
			Gm.PlayerModels[3].Cards.RemoveAll(c => c.IsBooster);
			var deck = Gm.DeckModel.GameDeck.Where(c => !c.IsBooster).ToList();
			Gm.DeckModel.GameDeck.Clear();
			// The deck is refilled through AddCard, one card at a time, without the boosters.
			deck.ForEach(Gm.DeckModel.AddCard);

			// The wild wins round 1; seat 0 leads round 2 with the other wild.
			Play(wild);
			Assert.True(RunUntil(() => Gm.Round == 1));
			// Round 1 was won by seat 0, which therefore leads the next round.
			Assert.Equal(0, Gm.Winner);
			Play(wild2);
			ChooseType(CardType.Diamond);

			// AddRound: one more lap before the table is cleared.
			Play(addRound);
			ChooseType(CardType.Diamond);
			Assert.True(OwnersTurn());
			// After AddRound's extra lap, every area holds one card and the table has not been
			// cleared.
			Assert.Same(addRound, Gm.PlayAreaModel.PlayDeck[0].Single());
			Assert.All(Gm.PlayAreaModel.PlayDeck.Skip(1), area => Assert.Single(area));
			Play(diamond);

			// Exchange: seat 0 swaps hands with the seat it picks.
			Play(exchange);
			ChooseType(CardType.Diamond);
			GameObject exchangePanel = Field<GameObject>(Gm.ExchangeViewManager, "_exchangePanel");
			Assert.True(RunUntil(() => exchangePanel.activeSelf, 10));
			var mine = Gm.PlayerModels[0].Cards;
			var theirs = Gm.PlayerModels[2].Cards;
			Do("call GameFlow.ChooseExchange 2");
			Assert.True(RunUntil(() => !exchangePanel.activeSelf, 10));
			// The two seats trade their whole card lists; the list objects themselves swap places.
			Assert.Same(theirs, Gm.PlayerModels[0].Cards);
			Assert.Same(mine, Gm.PlayerModels[2].Cards);
			Assert.Contains(balance, Gm.PlayerModels[0].Cards);

			// Balance: every hand is pooled and dealt again round the seats.
			Assert.True(OwnersTurn());
			// Counts the cards after Balance is played, so Balance itself is left out of the
			// total.
			int total = Gm.PlayerModels.Sum(p => p.Cards.Count) - 1;
			Play(balance);
			ChooseType(CardType.Diamond);
			Assert.True(RunUntil(() => Gm.CurrentTurn == 1, 10));
			var counts = Gm.PlayerModels.Select(p => p.Cards.Count).ToList();
			Assert.Equal(total, counts.Sum());
			// Pooled cards are dealt round the seats, so the counts differ by at most one. For
			// example, 22 cards give 6, 6, 5 and 5.
			Assert.InRange(counts.Max() - counts.Min(), 0, 1);
		}

		[Fact]
		public void AHandAboveTheMaximumIsGroupedBySuitAndAGroupOpens()
		{
			StartSingle(11);
			CardType lead = Gm.PlayAreaModel.CurrentPlayType;
			var other = Enumerable.Range(0, 4).Select(t => (CardType)t).Where(t => t != lead).ToArray();
			// Casts 0 to 3 to the four suits, keeps the three that are not the lead, and gives
			// seat 0 three cards of each: nine in all.
			Arrange(0, other.SelectMany(t => new[] { C(t, CardNumber.Two), C(t, CardNumber.Three), C(t, CardNumber.Four) }).ToArray());
			Gm.CreateOwnerCardView();
			Card match = C(lead, CardNumber.Nine);
			// The two other[0] cards and the matching card go on top of the deck, so drawing stops
			// after three cards.
			var deck = new[] { C(other[0], CardNumber.Five), C(other[0], CardNumber.Six), match }.Concat(Gm.DeckModel.GameDeck).ToList();
			Gm.DeckModel.GameDeck.Clear();
			deck.ForEach(Gm.DeckModel.AddCard);

			// No card of the lead suit: none can be dragged; Cangkul draws until one comes.
			Assert.True(OwnersTurn());
			Assert.True(Gm.DrawButton.activeSelf);
			Assert.All(Handlers, h => Assert.False(h.enabled));
			Do("call GameManager.DrawCardFromDeck");
			var view = (PlayerCardsViewer)Gm.PlayerCardView[0];
			Assert.True(RunUntil(() => view.IsGrouping, 10));
			// Nine cards plus the three drawn.
			Assert.Equal(12, Gm.PlayerModels[0].Cards.Count);
			Assert.Equal(3 + 1, view.Cards.Count);   // three suit groups and the open lead card

			Do("call GameManager.CreateViewGroupingCard " + (int)other[0]);
			// Opening other[0] shows its five cards; the lead and the two remaining suits stay
			// grouped.
			Assert.Equal(3 + 5, view.Cards.Count);   // the lead and two suits grouped, five cards open
			// Records which suit group is open.
			Assert.Equal((int)other[0], Gm.GVManager.LastNotGroupingIndex);
			Assert.All(Handlers, h => Assert.False(h != null && h.enabled));   // the open suit is not the lead
			// Opening the lead before the boosters are added resets the view to the lead group.
			Do("call GameManager.CreateViewGroupingCard " + (int)lead);
			// Each booster, two of a type among them, opens with its own card.
			Card wild = C(CardType.Wild, CardNumber.Booster), wild2 = C(CardType.Wild, CardNumber.Booster), addRound = C(CardType.AddRound, CardNumber.Booster);
			foreach (Card booster in new[] { wild, wild2, addRound })
				Gm.PlayerModels[0].AddCard(booster);
			// Reopening the lead after adding boosters gives each booster its own open card after
			// the three groups and the lead card.
			Do("call GameManager.CreateViewGroupingCard " + (int)lead);
			Assert.Equal(new[] { wild, wild2, addRound }, Handlers.Skip(3 + 1).Select(h => h.enabled ? Gm.PlayerModels[0].Cards[h.IndexObject] : null));
			Drag(Gm.PlayerModels[0].Cards.IndexOf(match));
			// The matching card drawn from the deck can now be played onto the table.
			Assert.True(RunUntil(() => Gm.PlayAreaModel.PlayDeck[0].Contains(match), 5));
		}

		[Fact]
		public void LeavingStaysOrGoesBackToTheMenuAndPlayAgainDealsANewGame()
		{
			StartSingle(12);
			GameObject warning = Field<GameObject>(Gm, "_warningLeaveGameNotification");
			Do("call GameManager.ExitGame");
			// ExitGame only asks first; CancelExitGame hides the question and keeps the game
			// going.
			Assert.True(warning.activeSelf);
			Do("call GameManager.CancelExitGame");
			Assert.False(warning.activeSelf);

			GameManager first = Gm;
			Assert.True(RunUntil(() => ResultShown, 3000));
			Do("call GameManager.PlayAgain");
			// PlayAgain builds a new GameManager, so the wait checks that a different instance has
			// dealt.
			Assert.True(RunUntil(() => Gm != null && Gm != first && Gm.PlayAreaModel != null && Gm.PlayAreaModel.FirstPlayDeck != null, 10));
			Assert.All(Gm.PlayerModels, p => Assert.Equal(7, p.Cards.Count));

			Assert.True(RunUntil(() => ResultShown, 3000));
			Do("call GameManager.ExitEndGame");
			// ExitEndGame from the result panel goes back to the lobby.
			Assert.True(RunUntil(() => InMenu, 20));

			Do("call MenuController.StartSingleGame");
			Assert.True(RunUntil(() => Gm != null, 10));
			Do("run 2");
			Do("call GameManager.ExitGame");
			// Accepting the exit mid-game also goes back to the lobby.
			Do("call GameManager.AcceptExitGame");
			Assert.True(RunUntil(() => InMenu, 20));
		}

		[Fact]
		public void GetAllSleveGathersTheImagesShowingTheCardBack()
		{
			StartAsGuest();
			Do("call MenuController.StartSingleGame");
			Assert.True(RunUntil(() => Engine.Find<SleeveViewer>() != null, 10));
			// Called before the game's setup puts the sleeve on, so every deck image still shows
			// the card back.
			Do("call SleeveViewer.GetAllSleve");
			Image[] backs = Field<Image[]>(Engine.Find<SleeveViewer>(), "_listSleeve");
			Assert.Equal(Gm.DeckView.CardDeck.Select(card => card.GetComponent<Image>()), backs);
			// The gathered images are exactly the deck view's cards, in order.
			Assert.All(backs, image => Assert.Equal("card-back", image.sprite.name));

			// The game puts the selected sleeve on them; then none shows the card back.
			Assert.True(RunUntil(() => Gm.PlayAreaModel != null, 10));
			Assert.All(backs, image => Assert.Same(Gm.Factory.SleeveCard, image.sprite));
			Do("call SleeveViewer.GetAllSleve");
			// GetAllSleve gathers only images whose sprite is the card back, so none is left.
			Assert.Empty(Field<Image[]>(Engine.Find<SleeveViewer>(), "_listSleeve"));
		}

		[Fact]
		public void ChatEmoticonAndQuickChatShowOverTheOwnSeat()
		{
			StartSingle(13);
			ChatViewer bubble = Gm.PlayerChatView;
			Gm.CManager.MessageField.text = "halo";
			Do("call ChatManager.SendChat");
			Assert.True(RunUntil(() => bubble.ChatPanel.activeSelf, 2));
			Assert.Equal("halo", bubble.chatText.text);
			// Sending clears the input field.
			Assert.Equal("", Gm.CManager.MessageField.text);

			ChatLibrary library = ChatLibrary.Instance;
			Button emoticon = Object.FindObjectsOfType<Button>().First(b => b.name.StartsWith("Emoticon"));
			emoticon.onClick.Invoke();
			Assert.True(RunUntil(() => bubble.ChatEmotPanel.activeSelf, 2));
			// The emoticon bubble shows one of the library's emoticon sprites.
			Assert.Contains(bubble.chatImage.sprite, library.EmotCodes.Select(e => e.Emoticon));

			Button quickChat = Object.FindObjectsOfType<Button>().First(b => b.name.StartsWith("QuickChat"));
			quickChat.onClick.Invoke();
			// Waits for a text different from the earlier chat, which shows the quick chat
			// replaced it.
			Assert.True(RunUntil(() => bubble.ChatPanel.activeSelf && bubble.chatText.text != "halo", 5));
			Assert.Contains(bubble.chatText.text, library.QuickChatCodes.Select(q => q.QuickChat));
			Assert.Equal("(100.0, 800.0)", Print("EmoticonManager.ViewGenerator.ParentList.sizeDelta"));   // a row for each of the 8 emoticons, as wide as the list
		}

		[Fact]
		public void WhenTheDeckIsOutASeatThatCannotFollowTakesTheTable()
		{
			StartSingle(17);
			PlayArea area = Gm.PlayAreaModel;
			Card open = area.FirstPlayDeck;
			// Seat 1 gets one Five of each of the three suits other than the lead, so it cannot
			// follow the lead.
			Arrange(1, Enumerable.Range(0, 4).Where(t => t != (int)open.Type).Select(t => C((CardType)t, CardNumber.Five)).ToArray());
			// With the deck empty, seat 1 cannot draw a matching card.
			Gm.DeckModel.GameDeck.Clear();
			Card mine = Gm.PlayerModels[0].Cards.First(c => c.Type == open.Type);

			Play(mine);
			Assert.True(RunUntil(() => Gm.Round == 1, 10));
			Assert.Contains(open, Gm.PlayerModels[1].Cards);
			Assert.Contains(mine, Gm.PlayerModels[1].Cards);
			// Seat 1 took both table cards: its three plus the open card and seat 0's card make
			// five.
			Assert.Equal(5, Gm.PlayerModels[1].Cards.Count);
			Assert.True(area.IsPlayAreaEmpty());
			Assert.Equal(0, Gm.CurrentTurn);   // the round's winner leads
		}
	}
}
