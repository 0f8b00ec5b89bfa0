/*
 * Tracks the cards on the table during one trick, with one pile per player index across four seats
 * plus an optional separate first card. AddCard fills the piles and fixes the trick's type from
 * the first non-booster card placed on an empty table. GetWinner compares each pile's best card,
 * where wild cards outrank numbered ones. GetAllCard and ClearPlayArea empty the table. Neither of
 * them resets CurrentPlayType or LastWildCard, so those keep their values until a later card
 * overwrites them.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LansaRen.Cangkulan.Model{
    public class PlayArea
    {
        /// <summary>
        /// berdasarkan index player
        /// </summary>
        public List<Card>[] PlayDeck = new List<Card>[4];

        /// <summary>
        /// For D/A as first card purpose
        /// </summary>
        public Card FirstPlayDeck;


        /// <summary>
        /// detect current play card type, D/M/W/B
        /// </summary>
        public CardType CurrentPlayType;

        /// <summary>
        /// Most recent wild card added. GetWinner uses it to decide between wild cards from
        /// different piles.
        /// </summary>
        public Card LastWildCard;

        public PlayArea(){
            InitTempDeck();
        }
        public void InitTempDeck(){
            for(int i=0;i<PlayDeck.Length;i++){
                PlayDeck[i] = new List<Card>();
            }
        }
        /// <summary>
        /// The trick type is set only when the table is empty before this card and the card is not
        /// a booster. A booster opening the table leaves the previous type in place. An index of 4
        /// or more only logs a warning, and the card is dropped after LastWildCard and the type may
        /// already have changed.
        /// </summary>
        public void AddCard(int index, Card c){
            if(c.Type == CardType.Wild){
                LastWildCard = c;
            }
            if(IsPlayAreaEmpty() && !c.IsBooster)
                CurrentPlayType = c.Type;
            
            if(index<PlayDeck.Length){
                List<Card> p = PlayDeck[index];
                p.Add(c);
            }
            else
                Debug.LogWarning("out index");
        }
        /// <summary>
        /// Drains every pile and the first card into one list and empties them, so a second call
        /// returns an empty list.
        /// </summary>
        public List<Card> GetAllCard(){
            List<Card> c = new List<Card>();
            for(int i=0;i<PlayDeck.Length;i++){
                List<Card> t = PlayDeck[i];
                foreach(Card oc in t)
                    c.Add(oc);
                t.Clear();
            }
            if(FirstPlayDeck!=null){
                c.Add(FirstPlayDeck);
                FirstPlayDeck = null;
            }
            return c;
        }


        /// <summary>
        /// mengresolve null, wild ada di temp[i].Type  == CardType.Wild
        /// </summary>
        /// <param name="temp">Temp.</param>
        public Card GetMaximumCardFromTempDeck(List<Card> temp){
            // An empty pile gives null, which GetWinner skips.
            if(temp.Count==0)
                return null;
            Card c = temp[0];
            Card t;
            // A wild beats a non-wild, and a later wild replaces an earlier one. Once a wild is
            // held, non-wild cards are ignored. Among non-wilds only Number counts, and ties go to
            // the later card. For example, numbers 5, 9, 9 select the card at index 2.
            for(int i=1;i<temp.Count;i++){
                t = temp[i];
                if(t.Type == CardType.Wild && c.Type!=CardType.Wild){
                    {
                        c = t;
                    }
                    continue;
                }
                if(t.Type == CardType.Wild && c.Type == CardType.Wild){
                    c = t; //take the latest one 
                    continue;
                }else if(t.Number >= c.Number && c.Type != CardType.Wild)//jika bukan wild
                    c = t;
            }
            return c;
        }
       
        public bool IsPlayAreaEmpty(){
            if(FirstPlayDeck!=null)
                return false;
            for(int i=0;i<PlayDeck.Length;i++){
                if(PlayDeck[i].Count!=0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Also true on an empty table. False once a first card is set or the piles hold two or
        /// more cards.
        /// </summary>
        public bool IsFirstCard(){
            int sum = 0;
            if(FirstPlayDeck!=null)
                return false;
            for(int i=0;i<PlayDeck.Length;i++){
                sum += PlayDeck[i].Count;
                if(sum > 1)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Gets the index winner
        /// </summary>
        /// <returns>index pemenang</returns>
        public int GetWinner(){
            // Needs at least one card in some pile, because the log line reads maximumCard.
            // FirstPlayDeck is not considered. For equal non-wild numbers the higher player index
            // wins. Between wilds from different piles, the challenger wins only if it is
            // LastWildCard.
            int index = 0;
            int maximumWinIndex = 0;
            Card maximumCard = null;
           
            for(int i=0;i<PlayDeck.Length;i++){
                Card temp = GetMaximumCardFromTempDeck(PlayDeck[i]);
                if(temp!=null){
                    if(maximumCard == null){
                        maximumCard = temp;
                        maximumWinIndex = index;
                    }else if(temp.Type == CardType.Wild && maximumCard.Type!=CardType.Wild){
                        maximumCard = temp;
                        maximumWinIndex = index;
                    }else if(temp.Type == CardType.Wild && maximumCard.Type ==CardType.Wild && temp == LastWildCard){
                        maximumCard = temp;
                        maximumWinIndex = index;
                    }else if(temp.Number >= maximumCard.Number && maximumCard.Type!=CardType.Wild){//jika bukan wild
                        maximumCard = temp;
                        maximumWinIndex = index;
                    }
                }
                index++;
            }
           
            Debug.Log("player " +maximumWinIndex +" win, with card : " + maximumCard.Type + ", " + maximumCard.Number);
            return maximumWinIndex;
        }
        /// <summary>
        /// Sets the trick type even if the card is a booster, unlike AddCard.
        /// </summary>
        public void SetFirstPlayDeck(Card c){
            FirstPlayDeck = c;
            CurrentPlayType = c.Type;
        }
        public void ClearPlayArea(){
            for(int i=0;i<PlayDeck.Length;i++)
                PlayDeck[i].Clear();
            FirstPlayDeck = null;
        }
    }//end class
}
