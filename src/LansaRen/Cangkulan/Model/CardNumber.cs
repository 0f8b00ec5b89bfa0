namespace LansaRen.Cangkulan.Model
{
    public enum CardNumber
    {
        /// <summary>
        /// Ranks 0 to 12 in strength order (Jack 9, Queen 10, King 11, A 12), the same values as
        /// the server card; Booster is last and is not a rank, so Deck leaves it out.
        /// </summary>
        Two, Three, Four, Five, Six, Seven, Eight, Nine, Ten, Jack, Queen, King, A, Booster
    }
}
