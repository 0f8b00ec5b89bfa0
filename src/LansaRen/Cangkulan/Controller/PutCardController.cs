using System.Collections.Generic;
using LansaRen.Cangkulan.Model;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Picks the card of the seat whose turn it is when the card is put automatically (the human's
    /// seat when its time runs out). The choice follows the rules of GameManager.PutRandomCard: on
    /// an empty table any card, otherwise a card of the play type, else a booster.
    /// </summary>
    public class PutCardController : MonoBehaviour
    {
        public GameManager GManager;

        /// <summary>
        /// Sets GameManager.IndexPutCard; callers call it only when the seat can put a card. The
        /// human's card is the highest or lowest one as the play-card setting says.
        /// </summary>
        public virtual void AutoPutCard()
        {
            bool isHighest = SettingManager.Instance != null ? SettingManager.Instance.IsPlayHighestCard() : GManager.IsPlayHighestCard;
            GManager.IndexPutCard = ChooseCard(GManager.PlayerModels[GManager.CurrentTurn], GManager.PlayAreaModel, isHighest);
        }

        /// <summary>
        /// Hand index of the card to put, -1 when none may be put (the player must draw). A booster
        /// is put only when no card of the type is held.
        /// </summary>
        public int ChooseCard(Player player, PlayArea playArea, bool isHighest)
        {
            CardType type = playArea.IsPlayAreaEmpty() ? LeadType(player) : playArea.CurrentPlayType;
            int index = FindCard(player.Cards, type, isHighest);
            if (index == -1)
            {
                index = player.Cards.FindIndex(c => c.IsBooster);
            }
            return index;
        }

        /// <summary>
        /// Type to open a round with.
        /// </summary>
        protected virtual CardType LeadType(Player player)
        {
            return player.MostCardType();
        }

        /// <summary>
        /// Highest (or lowest) non-booster card of the type, -1 when there is none.
        /// </summary>
        protected int FindCard(List<Card> cards, CardType type, bool isHighest)
        {
            int record = -1;
            for (int i = 0; i < cards.Count; i++)
            {
                Card c = cards[i];
                if (c.IsBooster || c.Type != type)
                {
                    continue;
                }
                if (record == -1 || (isHighest ? c.Number > cards[record].Number : c.Number < cards[record].Number))
                {
                    record = i;
                }
            }
            return record;
        }
    }
}
