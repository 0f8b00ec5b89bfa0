namespace SellaVan.PHPServerConn.Data
{
    /// <summary>
    /// A reward the player can claim by watching an ad; Point is the gems it grants.
    /// </summary>
    public class RewardData
    {
        public enum RewardType
        {
            Video,
            Interstitial,
        }

        public int Id;
        public RewardType Type;
        public int Point;
        public string Title;
        public int AdsId;

        public override string ToString()
        {
            return string.Format("{0} [{1}] {2} ({3})", Id, Type, Title, Point);
        }
    }
}
