namespace LansaRen.PHPServerConn.Data
{
    /// <summary>
    /// A shop item and how many of it the player owns.
    /// </summary>
    public class ItemData
    {
        public int Id;
        public int AmountOwned;
    }
}
