/*
 * Client card model built from raw ints, from enum values or from a server card. A server card
 * whose effect is one of the four booster effects becomes a card of the matching booster type with
 * number -1. Any other server card copies its type and number, and CardIndex is copied in both
 * cases. CreateCard sets IsBooster when the type is Wild, AddRound, Exchange or Balance.
 */
using Cangkulan.Controller;
using CangkulanServer.Game;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class Card
    {
        /// <summary>
        /// Deck subtracts this from the CardType entry count to get the number of normal types.
        /// That only works while the four booster types are the last CardType entries.
        /// </summary>
        public const int BoosterAmount = 4;
        public CardNumber Number;        
        public CardType Type;
        public bool IsBooster;
        
        /// <summary>
        /// Deck subtracts this from the CardNumber entry count, so one number entry is never dealt
        /// as a normal card.
        /// </summary>
        public const int AdditionalNumberAmount = 1;
        
        public int CardIndex;
        
        public CardType BoosterType;

        public Card()
        {
            
        }

        public Card(int type, int number)
        {
            CreateCard(type, number);
        }
        
        public Card(CangkulanServer.Game.Card card)
        {
            if (card.Effect != CangkulanServer.Game.Card.CardEffect.None && (
                card.Effect == CangkulanServer.Game.Card.CardEffect.WildCard ||
                card.Effect == CangkulanServer.Game.Card.CardEffect.DoubleRound ||
                card.Effect == CangkulanServer.Game.Card.CardEffect.ExchangeCard ||
                card.Effect == CangkulanServer.Game.Card.CardEffect.BalanceCard))
            {
                CardType type;

                if (card.Effect == CangkulanServer.Game.Card.CardEffect.WildCard)
                {
                    type = CardType.Wild;
                }
                else if (card.Effect == CangkulanServer.Game.Card.CardEffect.DoubleRound)
                {
                    type = CardType.AddRound;
                }
                else if (card.Effect == CangkulanServer.Game.Card.CardEffect.ExchangeCard)
                {
                    type = CardType.Exchange;
                }
                else
                {
                    type = CardType.Balance;
                }

                // Booster cards built from a server card get number -1 here rather than a number
                // read from that card.
                CreateCard((int)type, -1);
            }
            else
            {
                CreateCard((int)card.Type, (int)card.Number);
            }
            
            CardIndex = card.CardIndex;
        }        

        public Card(CardType type, CardNumber number)
        {
            CreateCard((int)type, (int)number);
        }

        /// <summary>
        /// Only Type, Number and IsBooster are set. IsBooster stays false for normal types, and
        /// BoosterType is never assigned by any constructor.
        /// </summary>
        private void CreateCard(int type, int number)
        {
            Type = (CardType)type;
            Number = (CardNumber)number;

            if (type == (int)CardType.Wild ||
                type == (int)CardType.AddRound ||
                type == (int)CardType.Exchange ||
                type == (int)CardType.Balance)
            {
                IsBooster = true;
            }
        }

        public override string ToString()
        {
            string s = "Type : " + Type.ToString() + ", Number : " + Number.ToString();
            
            return s;
        }        
    }
}
