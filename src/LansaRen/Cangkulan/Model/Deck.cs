/*
 * Builds a shuffled deck in three steps. InitCards creates one card for each normal type and
 * number pair, plus the requested count of each booster. Shuffle reorders that list through
 * CardGameUtil. CreateDeck copies the list into the GameDeck queue that cards are drawn from. The
 * constructor runs the steps in this order. Afterwards Cards keeps the shuffled list, while only
 * GameDeck changes as cards are drawn or added back.
 */
using System.Collections.Generic;
using LansaRen.Utility;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class Deck
    {
        public List<Card> Cards;
        public Queue<Card> GameDeck;

        public Deck(int wildAmount, int addRoundAmount, int exchangeAmount, int balanceAmount)
        {
            InitCards(wildAmount, addRoundAmount, exchangeAmount, balanceAmount);
            Shuffle();
            CreateDeck();
        }

        private void InitCards(int wildAmount, int addRoundAmount, int exchangeAmount, int balanceAmount)
        {
            Card card;

            Cards = new List<Card>();

            // Example: if CardType had 4 normal types followed by 4 boosters, nType would be 8 - 4
            // = 4. The loop casts ints 0 to nType - 1 to CardType, so the normal types must come
            // first in the enum.
            int nType = System.Enum.GetNames(typeof(CardType)).Length - Card.BoosterAmount;            
            int nNumber = System.Enum.GetNames(typeof(CardNumber)).Length - Card.AdditionalNumberAmount;


            for (int i = 0; i < nType; i++)
            {
                for (int j = 0; j < nNumber; j++)
                {
                    card = new Card(i, j);
                    Cards.Add(card);
                }
            }

            InitBooster(CardType.Wild, wildAmount);
            InitBooster(CardType.AddRound, addRoundAmount);
            InitBooster(CardType.Exchange, exchangeAmount);
            InitBooster(CardType.Balance, balanceAmount);
        }

        private void InitBooster(CardType type, int amount)
        {
            Card tempCard;

            for (int i = 0; i < amount; i++)
            {
                tempCard = new Card(type, CardNumber.Booster);
                Cards.Add(tempCard);
            }
        }

        private void Shuffle()
        {
            Cards = CardGameUtil.Shuffle(Cards);
        }


        private void CreateDeck()
        {
            GameDeck = new Queue<Card>();

            foreach (var card in Cards)
            {
                GameDeck.Enqueue(card);
            }
        }

        public void AddCard(Card c)
        {
            GameDeck.Enqueue(c);
        }

        /// <summary>
        /// Returns null instead of throwing when the queue is empty, so callers must check the
        /// result.
        /// </summary>
        public Card GetCardFromDeck()
        {
            if (GameDeck.Count != 0)
            {
                Card c = GameDeck.Dequeue();
                return c;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Rotates the whole queue once, dequeuing and re-enqueuing each card, so the order is
        /// unchanged afterwards. An empty deck returns false.
        /// </summary>
        public bool IsDifferentTypeExist(CardType type)
        {
            Card c;
            bool isOtherCardExist = false;

            for (int i = 0; i < GameDeck.Count; i++)
            {
                c = GameDeck.Dequeue();

                if (c.Type != type)
                {
                    isOtherCardExist = true;
                }

                GameDeck.Enqueue(c);
            }

            if (isOtherCardExist)
            {
                return true;
            }

            return false;
        }
    }
}
