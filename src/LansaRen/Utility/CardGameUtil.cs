using System.Collections.Generic;
using UnityEngine;
using LansaRen.Cangkulan.Model;

namespace LansaRen.Utility{
    public class CardGameUtil
    {
        public CardGameUtil(){
        }

		/// <summary>
		/// Faster Shuffle
		/// </summary>
		/// <param name="cards">Cards.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static List<T> Shuffle<T>(List<T> cards) {
			for (int t = 0; t < cards.Count; t++) {
				// The int overload excludes the upper bound, so rand is t to Count-1. Shuffles in
				// place and returns the same list.
				var rand = Random.Range(t, cards.Count);
				var temp = cards[t];
				cards[t] = cards[rand];
				cards[rand] = temp;
			}
			return cards;
		}
    }
}
