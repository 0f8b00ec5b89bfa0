namespace CangkulanServer.Game
{
    /// <summary>
    /// Card shared by the game server and the client. A regular card's index is type * 13 + number
    /// (0 to 51); a booster has number Booster and carries its effect.
    /// </summary>
    public class Card
    {
        public enum CardType
        {
            Diamond, Clove, Heart, Spade, None
        }

        public enum CardNumber
        {
            Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King, A, Booster
        }

        /// <summary>
        /// WildCard to BalanceCard are 1 to 4, so effect - 1 is the booster slot (Booster order).
        /// </summary>
        public enum CardEffect
        {
            None, WildCard, DoubleRound, ExchangeCard, BalanceCard, NormalCard
        }

        private const int NumberAmount = 13;
        private const int RegularCardAmount = 52;

        public int CardIndex { get; set; }
        public CardNumber Number { get; private set; }
        public CardType Type { get; set; }
        public CardType OriginalType { get; set; }
        public bool IsOriginCardJoker { get; set; }
        public int ActorNumber { get; set; }
        public CardEffect Effect { get; private set; }

        public string Name
        {
            get { return Effect == CardEffect.None || Effect == CardEffect.NormalCard ? Number + " " + Type : Effect.ToString(); }
        }

        /// <summary>
        /// An index outside 0 to 51 is a booster card.
        /// </summary>
        public Card(int cardIndex)
        {
            CardIndex = cardIndex;
            if (cardIndex >= 0 && cardIndex < RegularCardAmount)
            {
                Type = (CardType)(cardIndex / NumberAmount);
                Number = (CardNumber)(cardIndex % NumberAmount);
            }
            else
            {
                Type = CardType.None;
                Number = CardNumber.Booster;
            }
            OriginalType = Type;
        }

        public Card(CardNumber number, CardType type)
        {
            Number = number;
            Type = type;
            OriginalType = type;
            CardIndex = number == CardNumber.Booster || type == CardType.None ? -1 : (int)type * NumberAmount + (int)number;
        }

        public void SetEffect(CardEffect effect)
        {
            Effect = effect;
        }
    }
}
