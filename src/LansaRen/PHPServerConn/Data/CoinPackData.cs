namespace LansaRen.PHPServerConn.Data
{
    /// <summary>
    /// A gem pack sold through the store; SkuId is the store's product id.
    /// </summary>
    public class CoinPackData
    {
        public string SkuId;
        public string Name;
        public int CoinAmount;
        public float Price;
    }
}
