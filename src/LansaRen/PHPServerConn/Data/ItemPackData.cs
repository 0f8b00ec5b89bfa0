namespace LansaRen.PHPServerConn.Data
{
    /// <summary>
    /// A pack of a shop item, priced in gems.
    /// </summary>
    public class ItemPackData
    {
        public int Id;
        public string Name;
        public string Desc;
        public int Price;
    }
}
