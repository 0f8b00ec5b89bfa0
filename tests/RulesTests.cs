/*
 * Checks the card rules of the single-player game: building and drawing from a Deck, turning
 * server cards into client Cards, picking a round's winner in a PlayArea, keeping a Player's hand
 * sorted, and the choices AIController makes. Tests that build decks or players first call
 * Engine.Seed. Tests that create a GameObject for the bot are wrapped in Engine.Reset calls before
 * and after.
 */
using System.Collections.Generic;
using System.Linq;
using LansaRen.Cangkulan.Controller;
using LansaRen.Cangkulan.Model;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using ServerCard = CangkulanServer.Game.Card;

// The card rules the single-player game rests on.
public class RulesTests
{
    /// <summary>
    /// Shorthand used throughout for building a Card from a type and number.
    /// </summary>
    static Card C(CardType type, CardNumber number) => new Card(type, number);

    [Fact]
    public void DeckHoldsEveryRegularCardOnceAndTheBoostersAskedFor()
    {
        Engine.Seed(1);
        // The four counts fill, in the order the assertions below check them, Wild, AddRound,
        // Exchange and Balance boosters, giving 52 + 2 + 1 + 0 + 3 = 58 cards.
        Deck deck = new Deck(2, 1, 0, 3);
        var cards = new List<Card>();
        Card c;
        while ((c = deck.GetCardFromDeck()) != null)
            cards.Add(c);

        // Once the deck is empty, further draws keep returning null rather than throwing.
        Assert.Null(deck.GetCardFromDeck());
        var regular = cards.Where(x => !x.IsBooster).ToList();
        Assert.Equal(52, regular.Count);
        Assert.Equal(52, regular.Select(x => (x.Type, x.Number)).Distinct().Count());
        // Every regular card has a type up to Spade and a number up to A; boosters use
        // CardNumber.Booster.
        Assert.All(regular, x => Assert.True(x.Type <= CardType.Spade && x.Number <= CardNumber.A));
        Assert.Equal(2, cards.Count(x => x.Type == CardType.Wild));
        Assert.Equal(1, cards.Count(x => x.Type == CardType.AddRound));
        Assert.Equal(0, cards.Count(x => x.Type == CardType.Exchange));
        Assert.Equal(3, cards.Count(x => x.Type == CardType.Balance));
        Assert.All(cards.Where(x => x.IsBooster), x => Assert.Equal(CardNumber.Booster, x.Number));
    }

    [Fact]
    public void DeckTellsWhetherAnotherTypeIsLeftAndKeepsItsOrder()
    {
        Engine.Seed(2);
        Deck deck = new Deck(0, 0, 0, 0);
        // GameDeck is cleared so that only the cards added below are in the deck.
        deck.GameDeck.Clear();
        deck.AddCard(C(CardType.Heart, CardNumber.Two));
        deck.AddCard(C(CardType.Heart, CardNumber.King));
        // With only hearts present, no type other than Heart is left.
        Assert.False(deck.IsDifferentTypeExist(CardType.Heart));

        Card spade = C(CardType.Spade, CardNumber.Five);
        deck.AddCard(spade);
        Assert.True(deck.IsDifferentTypeExist(CardType.Heart));
        // Cards come out in the order they were added, and the same instance comes back rather
        // than a copy.
        Assert.Equal(CardNumber.Two, deck.GetCardFromDeck().Number);
        Assert.Equal(CardNumber.King, deck.GetCardFromDeck().Number);
        Assert.Same(spade, deck.GetCardFromDeck());
    }

    [Fact]
    public void ServerCardsBecomeClientCardsWithBoostersTakenFromTheEffect()
    {
        var seen = new HashSet<(CardType, CardNumber)>();
        for (int i = 0; i < 52; i++)
        {
            var server = new ServerCard(i);
            // Effects None and NormalCard both give a regular card whose index, type and number
            // match the server card.
            server.SetEffect(i % 2 == 0 ? ServerCard.CardEffect.None : ServerCard.CardEffect.NormalCard);
            Card card = new Card(server);
            Assert.False(card.IsBooster);
            Assert.Equal(i, card.CardIndex);
            Assert.Equal((int)server.Type, (int)card.Type);
            Assert.Equal((int)server.Number, (int)card.Number);
            Assert.True(seen.Add((card.Type, card.Number)));
        }
        // The indexes 0 to 51 give 52 distinct cards, 13 of them hearts.
        Assert.Equal(13, seen.Count(x => x.Item1 == CardType.Heart));

        var boosters = new[]
        {
            (ServerCard.CardEffect.WildCard, CardType.Wild, Booster.Wild),
            (ServerCard.CardEffect.DoubleRound, CardType.AddRound, Booster.AddRound),
            (ServerCard.CardEffect.ExchangeCard, CardType.Exchange, Booster.Exchange),
            (ServerCard.CardEffect.BalanceCard, CardType.Balance, Booster.Balance),
        };
        foreach (var (effect, type, slot) in boosters)
        {
            // Index 60 is kept as given, and the booster's type comes from the effect alone.
            var server = new ServerCard(60);
            server.SetEffect(effect);
            Card card = new Card(server);
            Assert.True(card.IsBooster);
            Assert.Equal(type, card.Type);
            Assert.Equal(60, card.CardIndex);
            // MyData and MenuController take effect - 1 as the booster slot.
            Assert.Equal(slot, (Booster)((int)effect - 1));
        }
    }

    [Fact]
    public void RoundGoesToTheHighestCardOfTheLeadTypeAndAWildBeatsAll()
    {
        PlayArea area = new PlayArea();
        // Heart leads. Seats 0 to 3 play Nine, King, Two and Queen, so King at seat 1 is highest.
        area.SetFirstPlayDeck(C(CardType.Heart, CardNumber.Five));
        area.AddCard(0, C(CardType.Heart, CardNumber.Nine));
        area.AddCard(1, C(CardType.Heart, CardNumber.King));
        area.AddCard(2, C(CardType.Heart, CardNumber.Two));
        area.AddCard(3, C(CardType.Heart, CardNumber.Queen));
        Assert.Equal(CardType.Heart, area.CurrentPlayType);
        Assert.Equal(1, area.GetWinner());

        // After seat 3 adds an Ace of the lead type, seat 3 wins.
        area.AddCard(3, C(CardType.Heart, CardNumber.A));
        Assert.Equal(3, area.GetWinner());

        // A wild card beats even the Ace. With wilds from seats 2 and 0, the winner is seat 0.
        area.AddCard(2, C(CardType.Wild, CardNumber.Booster));
        Assert.Equal(2, area.GetWinner());

        area.AddCard(0, C(CardType.Wild, CardNumber.Booster));
        Assert.Equal(0, area.GetWinner());
    }

    [Fact]
    public void HandStaysSortedByTypeThenNumberAndCountsItsTypes()
    {
        Engine.Seed(3);
        Player player = new Player("p", 1, 0, null, false);
        // AddCard returns -1 when the card goes at the end of the hand, otherwise the index it was
        // inserted at. D3 and D7 append. D5 goes between them at 1. S2 appends. Heart A goes at 3,
        // before the spade. Clove K also goes at 3, so Clove sorts before Heart. The wild appends.
        Assert.Equal(-1, player.AddCard(C(CardType.Diamond, CardNumber.Three)));
        Assert.Equal(-1, player.AddCard(C(CardType.Diamond, CardNumber.Seven)));
        Assert.Equal(1, player.AddCard(C(CardType.Diamond, CardNumber.Five)));
        Assert.Equal(-1, player.AddCard(C(CardType.Spade, CardNumber.Two)));
        Assert.Equal(3, player.AddCard(C(CardType.Heart, CardNumber.A)));
        Assert.Equal(3, player.AddCard(C(CardType.Clove, CardNumber.King)));
        Assert.Equal(-1, player.AddCard(C(CardType.Wild, CardNumber.Booster)));

        var order = player.Cards.Select(x => (x.Type, x.Number)).ToList();
        Assert.Equal(order.OrderBy(x => x.Type).ThenBy(x => x.Number).ToList(), order);
        Assert.Equal(3, player.CountCardType(CardType.Diamond));
        Assert.Equal(CardType.Diamond, player.MostCardType());
        // The final hand is D3 D5 D7 CK HA S2 Wild, so index 5 is the Two of Spades.
        Assert.Equal(CardType.Spade, player.PutCard(5).Type);
    }

    [Fact]
    public void BotsAlwaysPutAPlayableCardPreferringTheLeadType()
    {
        Engine.Reset();
        Engine.Seed(4);
        AIController bot = new GameObject("bot").AddComponent<AIController>();
        // Across 300 rounds, hands of 1 to 9 cards (1 + round % 9) are built. Every fourth round
        // the table is empty; otherwise a Six of type round % 4 leads. The bot aims for its
        // highest card except when the round is a multiple of 3.
        for (int round = 0; round < 300; round++)
        {
            Deck deck = new Deck(1, 1, 1, 1);
            Player player = new Player("bot", 1, 0, null, true);
            int handSize = 1 + round % 9;
            for (int i = 0; i < handSize; i++)
                player.AddCard(deck.GetCardFromDeck());

            PlayArea area = new PlayArea();
            bool empty = round % 4 == 0;
            if (!empty)
                area.SetFirstPlayDeck(C((CardType)(round % 4), CardNumber.Six));
            bool highest = round % 3 != 0;

            int index = bot.ChooseCard(player, area, highest);
            var lead = player.Cards.Where(x => !x.IsBooster && x.Type == area.CurrentPlayType).ToList();
            // On an empty table any index is allowed, but a regular card must be chosen whenever
            // one is held.
            if (empty)
            {
                Assert.InRange(index, 0, player.Cards.Count - 1);
                if (player.Cards.Any(x => !x.IsBooster))
                    Assert.False(player.Cards[index].IsBooster);
            }
            else if (lead.Count > 0)
            {
                Card chosen = player.Cards[index];
                Assert.Equal(area.CurrentPlayType, chosen.Type);
                Assert.False(chosen.IsBooster);
                // With cards of the lead type in hand, the bot plays the highest or lowest of
                // them, as asked.
                Assert.Equal(highest ? lead.Max(x => x.Number) : lead.Min(x => x.Number), chosen.Number);
            }
            else if (player.Cards.Any(x => x.IsBooster))
                Assert.True(player.Cards[index].IsBooster);
            else
                Assert.Equal(-1, index);
        }
        Engine.Reset();
    }

    [Fact]
    public void BotOpensWithATypeAnotherPlayerCouldNotFollowUntilItIsForgotten()
    {
        Engine.Reset();
        Engine.Seed(5);
        AIController bot = new GameObject("bot").AddComponent<AIController>();
        Player player = new Player("bot", 1, 0, null, true);
        player.AddCard(C(CardType.Diamond, CardNumber.Two));
        player.AddCard(C(CardType.Diamond, CardNumber.Four));
        player.AddCard(C(CardType.Diamond, CardNumber.Nine));
        player.AddCard(C(CardType.Clove, CardNumber.Three));
        PlayArea area = new PlayArea();

        // With three Diamonds and one Clove, the bot opens with a Diamond.
        Assert.Equal(CardType.Diamond, player.Cards[bot.ChooseCard(player, area, true)].Type);
        // Once a Clove has been remembered, the bot opens with a Clove instead. After three
        // RememberTurn calls it goes back to Diamond.
        bot.RememberThreeLastDrawCard((int)CardType.Clove);
        Assert.Equal(CardType.Clove, player.Cards[bot.ChooseCard(player, area, true)].Type);
        for (int i = 0; i < 3; i++)
            bot.RememberTurn();
        Assert.Equal(CardType.Diamond, player.Cards[bot.ChooseCard(player, area, true)].Type);
        Engine.Reset();
    }
}
