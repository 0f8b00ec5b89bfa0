/*
 * Extension methods: ToCardModel returns a new Card built with the parameterless constructor, and
 * ToCard returns its argument.
 */
namespace LansaRen.Cangkulan.Model
{
    public static class ConnectorCardExtension
    {
        public static Card ToCardModel (this CangkulanServer.Game.Card card)
        {
            Card cardModel = new Card();


            return cardModel;
        }

        public static Card ToCard(this Card card)
        {
            return card;
        }
    }
}
