/*
 * Hands out card GameObjects for the UI, reusing pooled instances and instantiating a prefab only
 * when a queue is empty, then setting the card's Image sprite by type and number. InitPool must
 * run before AddPool or any Instansiate method, because the queues start null. AddPool parents
 * returned cards under Location and queues them for later requests.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LansaRen.Cangkulan.Model;

namespace LansaRen.Cangkulan.View
{
	public class CardFactory : MonoBehaviour
	{
		#region Attributes
		[SerializeField]
		private Sprite _sleeveCard;
		public Sprite[] Heart;
		public Sprite[] Spade;
		public Sprite[] Clove;
		public Sprite[] Diamond;
		public Sprite[] GroupCard;
		public Sprite[] BoosterSprite;
		public Sprite[] TypeSymbol;
		public GameObject[] CardPrefab;	
		public Transform Location;
		/// <summary>
		/// There is one queue per CardFactoryType name, and queues are indexed by the enum value
		/// cast to int.
		/// </summary>
		Queue<GameObject>[] _cardPool = new Queue<GameObject>[System.Enum.GetNames(typeof(CardFactoryType)).Length];
		#endregion

		#region Properties
		public Sprite SleeveCard { 
			get {
				return _sleeveCard; }
			set {
				_sleeveCard = value; }
		}
		#endregion
		public void InitPool()
		{
			for (int i = 0; i < _cardPool.Length; i++) {
				_cardPool[i] = new Queue<GameObject>();
			}
		}

		public void AddPool(CardFactoryType type, GameObject card)
		{
			// Passing false keeps the card's local layout values rather than its world position.
			card.transform.SetParent (Location, false);
				
			int indexPool = 0;
			// Other cards are split by tag: BoosterOtherCard goes to queue 3 and the rest go to
			// queue 1, so here the index need not equal (int)type.
			if (type == CardFactoryType.Other) {
				if (card.CompareTag ("BoosterOtherCard"))
					indexPool = 3;
				else
					indexPool = 1;
			} else
				indexPool = (int)type;

			_cardPool [indexPool].Enqueue (card);
		}

		GameObject GetCardFromPool(CardFactoryType type)
		{
			
			// An empty queue yields a copy of the prefab at the same index, so index 2
			// instantiates CardPrefab[2].
			if (_cardPool [(int)type].Count == 0) {
				return Instantiate (CardPrefab [(int)type]);
			}
			var card = _cardPool [(int)type].Dequeue ();
			return card;
		}

		// bentuk instansiasi kartu bagian atau menutup
		public GameObject InstansiateCloseCard()
		{
			var card = GetCardFromPool (CardFactoryType.Other);
			Image image = card.GetComponent<Image>();

			// A pooled card may still show its last face, so the sleeve is assigned every time.
			image.sprite = _sleeveCard;
			return card;
		}

		// bentuk instansiasi kartu terbuka
		public GameObject InstansiateCard(CardFactoryType type, Card c){
			var card = GetCardFromPool (type);
			var image = card.GetComponent<Image>();

			if (type == CardFactoryType.OpenBooster) {
				Debug.Log("instansiate open booster card "+c.BoosterType.ToString());
				var boosterCard = card.GetComponent<OpenBoosterCard>();
				// The symbol follows BoosterType while the face follows Type.
				boosterCard.SetSprite(  TypeSymbol[ (int)c.BoosterType ]);
				if (c.Type == CardType.Wild)
					image.sprite = BoosterSprite[0];
				else if (c.Type == CardType.AddRound)
					image.sprite = BoosterSprite[1];
				else if (c.Type == CardType.Exchange)
					image.sprite = BoosterSprite[2];
				else if (c.Type == CardType.Balance)
					image.sprite = BoosterSprite[3];
			} else {
				// Suit sprites are indexed by the number's enum value, and BoosterSprite holds
				// Wild, AddRound, Exchange and Balance in slots 0 to 3.
				if (c.Type == CardType.Heart)
					image.sprite = Heart [(int)c.Number];
				else if (c.Type == CardType.Spade)
					image.sprite = Spade [(int)c.Number];
				else if (c.Type == CardType.Clove)
					image.sprite = Clove [(int)c.Number];
				else if (c.Type == CardType.Diamond)
					image.sprite = Diamond [(int)c.Number];
				else if (c.Type == CardType.Wild)
					image.sprite = BoosterSprite [0];
				else if (c.Type == CardType.AddRound)
					image.sprite = BoosterSprite [1];
				else if (c.Type == CardType.Exchange)
					image.sprite = BoosterSprite [2];
				else if (c.Type == CardType.Balance)
					image.sprite = BoosterSprite [3];
			}

			return card;
		}

		// bentuk instansiasi kartu bagian atas / kelompok (besar)
		public GameObject InstansiateGroupCard(CardType type)
		{
			var card = GetCardFromPool (CardFactoryType.Grouping);
			Image image = card.GetComponent<Image>();
		    image.sprite = GroupCard[(int)type];
			return card;
		}
		
		/// <summary>
		/// The server's card type enum indexes the same GroupCard array.
		/// </summary>
		public GameObject InstansiateGroupCard(CangkulanServer.Game.Card.CardType type)
		{
			var card = GetCardFromPool (CardFactoryType.Grouping);
			Image image = card.GetComponent<Image>();
			image.sprite = GroupCard[(int)type];
			return card;
		}
		
		public Sprite CreateSprite(CardType type, CardNumber number){
			// Any type not matched earlier, Exchange included, falls through to BoosterSprite slot
			// 2.
			if (type == CardType.Heart)
				return Heart [(int)number];
			else if (type == CardType.Spade)
				return Spade [(int)number];
			else if (type == CardType.Clove)
				return Clove [(int)number];
			else if (type == CardType.Diamond)
				return Diamond [(int)number];
			else if (type == CardType.Wild)
				return BoosterSprite [0];
			else if (type == CardType.AddRound)
				return BoosterSprite [1];
			else if (type == CardType.Balance)
				return BoosterSprite [3];
			else
				return BoosterSprite [2];
		}
	}
}
