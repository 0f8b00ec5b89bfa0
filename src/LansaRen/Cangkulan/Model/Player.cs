/*
 * Holds a player's profile data and hand, with hand operations used by game logic and bots.
 * AddCard keeps Cards ordered by type and then number, which the other helpers do not depend on.
 * MostCardType picks the type with the most cards and breaks ties at random. The lowest and
 * highest finders return hand indexes that PutCard then removes.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LansaRen.Cangkulan.Model{
    public class Player
    {
        public string Name;
        public Texture2D ProfilePicture;
        public int Level;
        public int Gem;
        public bool IsBot;
        /// <summary>
        /// Public and mutable, so the sort order holds only if every card is added through AddCard.
        /// </summary>
        public List<Card> Cards;

        public Player(string n, int l,int gem, Texture2D p,bool b){
            Name = n;
            Level = l;
            Gem = gem;
            ProfilePicture = p;
            IsBot = b;

            Cards = new List<Card>();
        }

        /// <summary>
        /// digunakan saat AI menambahkan kartu dan memutuskan tempat penambahan
        /// </summary>
        /// <returns>index penambahan kartu</returns>
        /// <param name="card">Card.</param>
        public int AddCard(Card card){
            Card c;
            bool b = false;

            int index = -1;
            for(int i=0;i<Cards.Count;i++){
                c = Cards[i];
                if(card.Type < c.Type || ((card.Type == c.Type) && card.Number < c.Number)){
                    b = true;
                    Cards.Insert(i,card);
                    index = i;
                    break;
                }
            }
            if(!b)
                Cards.Add(card);
            return index;  
        }

        /// <summary>
        /// An index outside the hand throws from the List indexer.
        /// </summary>
        public Card PutCard(int index){
            Card c = Cards[index];
            Cards.RemoveAt(index);
            return c;
        }

        /// <summary>
        /// Counts start from Diamond and compare the casts of 1 up to (enum name count minus 4)
        /// minus 1. A tie switches on a coin flip from Random.Range(0,2), which returns 0 or 1.
        /// Because of that, later tied types win half the time each, so they are not equally
        /// likely.
        /// </summary>
        public CardType MostCardType(){
            int enumLength = System.Enum.GetNames(typeof(CardType)).Length - 4;
            int count;
            CardType at;
            CardType type = CardType.Diamond;
            int lastCount = CountCardType(type);
           
            for(int i=1;i<enumLength;i++){
                at = (CardType)i;
                count = CountCardType(at);
                if(count > lastCount){
                    lastCount = count;
                    type = at;
                }else if(count == lastCount){
                    int rand = Random.Range(0,2);
                    if(rand == 0){
                        lastCount = count;
                        type = at;
                    }
                }
            }
            return type;
        }
        public int CountCardType(CardType type){
            int count = 0;
            for(int i=0;i<Cards.Count;i++){
                Card c = Cards[i];
                if(c.Type == type)
                    count++;
            }
            return count;
        }

        /// <summary>
        /// Reads Cards[0] first, so an empty hand throws.
        /// </summary>
        public void ShowCard(){
            Card c = Cards[0];
            string s = "(" + c.Number + ", " + c.Type +")";
            for(int i=1;i<Cards.Count;i++){
                c = Cards[i];
                s = s + ", (" + c.Number + ", " + c.Type +")";
            }
            Debug.Log(s);
        }


        /// <summary>
        /// Gets the index of highest card from hand based on type
        /// Type :
        /// -1, for smallest number
        /// 0 for Diamond
        /// 1 for club
        /// 2 for Spade
        /// 3 for Hearts
        /// 4 for Wild
        /// </summary>
        /// <returns>The highest card base type.</returns>
        /// <param name="type">Type.</param>
        public int GetHighestCardBaseType(int type){

            Card c;
            Card highest = null;
            int record= -1;//for one card only
            int count = Cards.Count;
            for(int i=0;i<count;i++){
                c = Cards[i];

                if(c.IsBooster){
                    record = i;
                    break;
                }

                if(c.Type == (CardType)type){
                    if(record == -1 || c.Number > highest.Number){
                        record = i;
                        highest = c;
                    }
                }            
            }
            if(record == -1)
                Debug.Log("-1");
            return record;
        }


        /// <summary>
        /// Gets the lowest card.
        /// Type :
        /// -1, for smallest number
        /// 0 for Diamond
        /// 1 for club
        /// 2 for Spade
        /// 3 for Hearts
        /// 4 for Wild
        /// </summary>
        /// <returns>The lowest card.</returns>
        /// <param name="type">Type.</param>
        public int GetLowestCardBaseType(int type){
            Card c;
            Card lowest = null;
            int record= -1;//for one card only
            int count = Cards.Count;
            for(int i =0; i< count; i++){
                c = Cards[i];
                if(c.Type == (CardType)type){
                    if(record == -1 || (c.Number < lowest.Number)){
                        record = i;
                        lowest = c;
                    }
                }
                else if(c.IsBooster && record == -1){
                    record = i;
                    lowest = c;
                }
            }
            return record;          
        }



    }//end class
}
