using UnityEngine;
using LansaRen.Cangkulan.View;
using LansaRen.Cangkulan.Model;
using System.Collections.Generic;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller
{
	/// <summary>
	/// Shows opponents' face-down hands capped at seven card objects with a count label beyond
	/// that, and builds the player's hand either plain or grouped by suit.
	/// </summary>
	public class GameViewManager : MonoBehaviour
	{
		public CardFactory Factory;

		// save index for add grouping card
		public int LastNotGroupingIndex;

		public List<int> IndexGroupCard;

		public GameViewManager()
		{
		}

		public void CreateEnemyViewCard(EnemyCardsViewer cardViewer, int cardCount)
		{
            for (int i = 0; i < cardCount; i++)
            {
				// Only the first seven cards get an object; after that the label is rewritten each
				// pass, so it ends at cardCount.
				if (i < 7)
				{
                    GameObject card = Factory.InstansiateCloseCard();
                    cardViewer.AddCard(card);
				}
                else
                {
                    cardViewer.UpdateText(i + 1);
                }
            }
			
		}

		public void AddCardToCurrentEnemy(EnemyCardsViewer enemyViewer, int cardCount )
		{
			if (enemyViewer != null)
			{
                // cardCount is the count after adding, so from eight upward only the label changes
                // and the seven objects stay.
                if (cardCount > 7)
                {
                    enemyViewer.UpdateText(cardCount);
                }
                else
                {
                    GameObject card = Factory.InstansiateCloseCard();
                    enemyViewer.AddCard(card);
                }
            }
			else
            {
                Debug.LogError("add card to current enemy failed, enemyViewer null");
            }
		}

		public void RemoveCardFromCurrentEnemy(EnemyCardsViewer enemyViewer, int cardCount)
		{
           
            // cardCount is the count after removal; an object is only taken away once the count
            // drops below seven.
            if (cardCount > 7)
            {
                enemyViewer.UpdateText(cardCount);
                
            }
            else if (cardCount == 7)//if card == cap - 1, replace card with copy of last card
            {
                enemyViewer.UpdateViewEqualMaxCard();
            }
            else if (enemyViewer.Cards.Count > 0 )
			{
				GameObject card = enemyViewer.RemoveCard();
				// Enemy card objects go back to the Other pool, the same pool CreateEnemyViewCard
				// and ClearCardView use.
				Factory.AddPool(CardFactoryType.Other, card);
			}else
            {
                Debug.LogError("card already 0 RemoveCardFromCurrentEnemy");
            }
            
		}

		public void CreateViewNormalCard( PlayerCardsViewer cardViewer, List<Card> cards)
		{
			int cardsCount = cards.Count;

			ClearCardView(cardViewer);

			for (int i = 0; i < cardsCount; i++)
			{
				Card card = cards[i];
				GameObject cardGo = Factory.InstansiateCard(CardFactoryType.Player, card);
				cardViewer.AddCard(i, cardGo);
			}
			// Plain view keeps pv.Cards[i] aligned with cards[i], which AttachActionToCard relies
			// on.
			cardViewer.IsGrouping = false;
		}

		public void CreateViewGroupingCard( PlayerCardsViewer cardViewer, List<Card> cards, int typeNotGroup )
		{
			int lastCardType;
			Card currentCard;
			GameObject currentCardObj;
			int cardsCount = cards.Count;

			// clear previous card appereance
			ClearCardView(cardViewer);

			// save the last not grouping card type to store pass method properly
			LastNotGroupingIndex = typeNotGroup;
			// Precondition: cards must not be empty, because element 0 is read before the loop.
			currentCard = cards [0];
			lastCardType = -1;

			cardViewer.InitGroupingStatus();
			int index = 0;
            for (int i = 0; i < cardsCount; i++)
            {
                currentCard = cards[i];
				// not w8 & booyster card & get type progressively
                if (typeNotGroup != (int)currentCard.Type && (int)currentCard.Type != lastCardType && !currentCard.IsBooster)
                {
					lastCardType = (int)currentCard.Type;
					// In IndexNotGroupingCard, -1 means the type is folded into one group object,
					// and -2 means no card of it has been recorded yet. Any other value is the
					// index in cards of its first shown card.
					cardViewer.IndexNotGroupingCard[lastCardType] = -1;
					// Records the view position of each group object so ClearCardView can return
					// it to the Grouping pool rather than the Player pool.
					IndexGroupCard.Add(index);
					currentCardObj = Factory.InstansiateGroupCard((CardType)lastCardType);
                    cardViewer.AddCard(index, currentCardObj);
					index++;
                }else if ( typeNotGroup == (int)currentCard.Type )
				{
					currentCardObj = Factory.InstansiateCard(CardFactoryType.Player, currentCard);
					cardViewer.AddCard(index, currentCardObj);
                    if (cardViewer.IndexNotGroupingCard[(int)currentCard.Type] == -2)
					{
						// Only the first card of the not-grouped type is stored, so
						// AttachActionToGroupingCard can walk the run that starts there.
						cardViewer.IndexNotGroupingCard[(int)currentCard.Type] = i;
                    }
					index++;
				}else if ( currentCard.IsBooster )
				{
                    currentCardObj = Factory.InstansiateCard(CardFactoryType.Player, currentCard);
					cardViewer.AddCard(index, currentCardObj);
					if (cardViewer.IndexNotGroupingCard[(int)currentCard.Type] == -2)
					{
						cardViewer.IndexNotGroupingCard[(int)currentCard.Type] = i;
					}
					index++;
				}
			}
			cardViewer.IsGrouping = true;

		}

		public void ClearCardView(CardsViewer cardViewer)
		{
			int count = cardViewer.Cards.Count;
			GameObject cardObj;

			if (cardViewer is PlayerCardsViewer)
			{
				PlayerCardsViewer pC = (PlayerCardsViewer)cardViewer;
				DeattachActionFromCard(pC);
				// RemoveCard(0) always takes the front, so i equals the object's original
				// position. That matches IndexGroupCard only while the list is ascending, which
				// its insertion order guarantees.
				for (int i = 0; i < count; i++)
				{
					cardObj = pC.RemoveCard(0);
					// add pool grouping card
					if (IndexGroupCard.Count != 0 && IndexGroupCard[0] == i )
					{
						Factory.AddPool(CardFactoryType.Grouping, cardObj);
						IndexGroupCard.RemoveAt(0);
					}else
					{
						Factory.AddPool(CardFactoryType.Player, cardObj);
                    }
				}
			}
			else
			{
				EnemyCardsViewer eV = (EnemyCardsViewer)cardViewer;
				for (int i = 0; i < count; i++)
				{
					cardObj = eV.RemoveCard();
					Factory.AddPool(CardFactoryType.Other, cardObj);
				}
                // Hides the count label, since every enemy object has just been pooled.
                eV.SetText(false);

			}
		}

		/// <summary>
		/// Deattachs the action from card.
		/// </summary>
		/// <param name="pv">Pv.</param>
		public void DeattachActionFromCard(PlayerCardsViewer pv )
		{
			DragCardHandler cardDragHandler;
			GameObject cardObj;
			int cardCount = pv.Cards.Count;

			// reset to normal player card ( nothing happen on click )
			for (int i = 0; i < cardCount; i++)
			{
				cardObj = pv.Cards[i];
				cardDragHandler = cardObj.GetComponent<DragCardHandler>();
				if (cardDragHandler != null)
				{
					// make sure card being reset properly if is on drag
					if (cardDragHandler.IsThisCardOnDrag())
					{
						// A card still being dragged is reset before its handler is disabled, so
						// it cannot stay detached from the hand.
						cardDragHandler.ResetCard();
					}
					cardDragHandler.enabled = false;
                }
                
                // deactivate filter
                pv.ResetFilterCard(i);

            }
		}

		/// <summary>
		/// Attachs the action to card. normal method
		/// </summary>
		/// <param name="cards">Cards.</param>
		/// <param name="pv">Pv.</param>
		public void AttachActionToCard( List<Card> cards, PlayerCardsViewer pv, int playType, AttachMethod methodWillAttach)
		{
			GameObject cardObj;
			Card card;
			DragCardHandler drag;
			int cardCount = cards.Count;
			// A playType of -1 lets any card be played. Otherwise only the led type and the four
			// special types can be dragged.
			bool typePlayAny = (playType == -1);

			for (int i = 0; i < cardCount; i++)
			{
				card = cards[i];
                //only drag card which === starter card OR type == usedcard from the last round OR card is not during the round
				if (typePlayAny || ( !typePlayAny && ( (int)card.Type == playType || card.Type == CardType.Wild ||  card.Type == CardType.AddRound || card.Type == CardType.Balance || card.Type == CardType.Exchange) )) 
				{
					// Uses the same index in cards and pv.Cards, so this is only valid for the
					// plain view.
					cardObj = pv.Cards[i];
					drag = cardObj.GetComponent<DragCardHandler>();
					if (drag != null)
					{
						drag.IndexObject = i;
						drag.PutCardMethod = methodWillAttach;
						drag.enabled = true;
					}
				}else
				{
					pv.SetFilterCard(i);
				}
			}
		}

		/// <summary>
		/// Attachs the action to grouping card.
		/// </summary>
		/// <param name="cards">Cards.</param>
		/// <param name="pv">Pv.</param>
		/// <param name="playType">Play type.</param>
		/// <param name="typeNotGroup">Type not group.</param>
		/// <param name="putCardMethod">Put card method.</param>
		/// <param name="groupingMethod">Grouping method.</param>
		public void AttachActionToGroupingCard(List<Card> cards, PlayerCardsViewer pv, int playType, int typeNotGroup, AttachMethod putCardMethod, AttachMethod groupingMethod, bool hasPutCard)
		{
			GameObject cardObj;
			bool typePlayAny = (playType == -1);
			// counter for index for the card viewer that also contain grouping card
			int index = 0;
			int cardCount = cards.Count;
			int cardIndex;
			int BoosterIndex = -1;
			Card card;
			// Clears all handlers and filters first, because only some positions are re-enabled
			// below.
			DeattachActionFromCard(pv);

			// Walks types in ascending order while index tracks the view position. This only
			// matches the view if the hand was built from cards sorted by type.
			for (int i = 0; i < pv.IndexNotGroupingCard.Length; i++) {
				cardIndex = pv.IndexNotGroupingCard [i];
				// type not added to card viewer
				if (cardIndex == -1) {
					// is grouping card
					cardObj = pv.Cards [index];
					Button button = cardObj.GetComponent<Button>();
                    SetCardGroupingListener(button, i, groupingMethod);
                     index++;
				} else if( cardIndex != -1 && cardIndex != -2 ) {//normal card & booster card
                    // only the not grouped type and booster cards get functionality
                    if (i == typeNotGroup || i == (int)CardType.AddRound ||  i == (int)CardType.Balance || i == (int)CardType.Exchange || i == (int)CardType.Wild)
					{
						BoosterIndex = cardIndex;
						// Consumes the whole run of this type starting at its first card: the
						// not-grouped type, or each booster of a special type.
						do
						{
							// With hasPutCard set, nothing is enabled or filtered, but index still
							// advances to keep positions aligned.
							if(!hasPutCard)
							{
                                // this is for booster card, attach put card functionality to non card
								card = cards[BoosterIndex];

                                // drag when any type may be played, the not grouped type is the play type, or the card is a booster
                                if ( typePlayAny || typeNotGroup == playType || card.IsBooster )
                                {
                                    cardObj = pv.Cards[index];
                                    DragCardHandler drag = cardObj.GetComponent<DragCardHandler>();
                                    if (drag != null)
                                    {
                                        drag.IndexObject = BoosterIndex;
                                        drag.PutCardMethod = putCardMethod;
                                        drag.enabled = true;
                                    }
                                }else
                                {
                                    pv.SetFilterCard(index);
                                }
							}

							BoosterIndex++;
							index++;
						} while(BoosterIndex < cardCount && (int)cards [BoosterIndex].Type == i);

					}
				}
			}
		}
        /// <summary>
        /// find next index for grouping
        /// </summary>
        /// <returns>The next grouping index.</returns>
        /// <param name="groupingIndex">Grouping index.</param>
        public int FindNextGroupingIndex( PlayerCardsViewer cardViewer, int groupingIndex )
		{
			// Returns the first grouped type above groupingIndex. If there is none, it returns the
			// highest other grouped type (grouped 0, 2, 3 with input 3 gives 2), and -1 if no
			// other type is grouped.
			int result = -1;
			int lastIndexGroupingFind = -1;
			int cardType;
			int indexArrayLenght = cardViewer.IndexNotGroupingCard.Length;

			for ( int i = 0; i < indexArrayLenght; i++ )
			{
				cardType = cardViewer.IndexNotGroupingCard[i];
				if ( cardType == -1 && i != groupingIndex)
				{
					lastIndexGroupingFind = i;
					if (i > groupingIndex)
					{
						result = i;
						break;
					}
				}
			}

			if (result == -1)
			{
				result = lastIndexGroupingFind;
			}

			return result;
		}

        void SetCardGroupingListener(Button b, int type, AttachMethod methodWillAttach)
        {
            // Pooled buttons are reused, so old listeners are removed to keep clicks from firing
            // several group actions.
            b.onClick.RemoveAllListeners();
            b.onClick.AddListener(() =>
            {
                // The lambda captures this call's type value, so each button reports its own type.
                methodWillAttach(type);

                SFXManager.Instance.PlaySound(SFX.CompileCard);
            }
      );

        }
        

	}
    
}
