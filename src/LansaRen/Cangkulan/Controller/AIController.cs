using System.Collections.Generic;
using LansaRen.Cangkulan.Model;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// A bot's seat. Besides the card rules of PutCardController it remembers, for the last three
    /// rounds, the play types other players could not follow (they drew or took the table) and
    /// those whose A has been played, and opens a round with such a type when it holds one.
    /// </summary>
    public class AIController : PutCardController
    {
        /// <summary>
        /// Number a transformed joker takes (GameManager.SelectNumberTransformJokerAI); an A when
        /// neither is set.
        /// </summary>
        public bool IsTransformJokerToJack;
        public bool IsTransformJokerToQueen;

        private const int MemoryRounds = 3;

        private int _turn;
        // Each entry is { type, round it was seen in }, newest last.
        private List<int[]> _lastDrawCard = new List<int[]>();
        private List<int[]> _lastTakeFromPlayArea = new List<int[]>();
        private List<int[]> _lastSpecialCard = new List<int[]>();

        /// <summary>
        /// The bot's card is the highest or lowest one as GameManager.IsPlayHighestCard says.
        /// </summary>
        public override void AutoPutCard()
        {
            GManager.IndexPutCard = ChooseCard(GManager.PlayerModels[GManager.CurrentTurn], GManager.PlayAreaModel, GManager.IsPlayHighestCard);
        }

        public void RememberThreeLastDrawCard(int cardType)
        {
            Remember(_lastDrawCard, cardType);
        }

        public void RememberThreeLastSpecialCard(int cardType)
        {
            Remember(_lastSpecialCard, cardType);
        }

        public void RememberThreeLastOtherPlayerTakeFromPlayArea(int cardType)
        {
            Remember(_lastTakeFromPlayArea, cardType);
        }

        /// <summary>
        /// Called when a round ends; memories older than three rounds are forgotten.
        /// </summary>
        public void RememberTurn()
        {
            _turn++;
            Forget(_lastDrawCard);
            Forget(_lastTakeFromPlayArea);
            Forget(_lastSpecialCard);
        }

        protected override CardType LeadType(Player player)
        {
            int type = FindHeldType(player, _lastTakeFromPlayArea);
            if (type == -1)
            {
                type = FindHeldType(player, _lastDrawCard);
            }
            if (type == -1)
            {
                type = FindHeldType(player, _lastSpecialCard);
            }
            return type == -1 ? base.LeadType(player) : (CardType)type;
        }

        private void Remember(List<int[]> memory, int cardType)
        {
            memory.Add(new int[] { cardType, _turn });
            if (memory.Count > 3)
            {
                memory.RemoveAt(0);
            }
        }

        private void Forget(List<int[]> memory)
        {
            memory.RemoveAll(m => _turn - m[1] >= MemoryRounds);
        }

        /// <summary>
        /// Newest remembered type of which the player holds a regular card, else -1.
        /// </summary>
        private int FindHeldType(Player player, List<int[]> memory)
        {
            for (int i = memory.Count - 1; i >= 0; i--)
            {
                if (FindCard(player.Cards, (CardType)memory[i][0], true) != -1)
                {
                    return memory[i][0];
                }
            }
            return -1;
        }
    }
}
