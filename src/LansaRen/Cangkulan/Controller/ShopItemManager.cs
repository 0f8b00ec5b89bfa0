using LansaRen.Cangkulan.Model;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    /// <summary>
    /// Local catalogue of the shop's items, set in the inspector: the server sends ids and skus,
    /// this gives their icons, prefabs and booster amounts. Id -1 is the default entry. Kept across
    /// scenes.
    /// </summary>
    public class ShopItemManager : MonoBehaviour
    {
        public BackgroundItem[] BackgroundItems;
        public SleeveCardItem[] CardSleeveItems;
        public GemItem[] GemItems;

        private static ShopItemManager _instance;

        public static ShopItemManager Instance
        {
            get { return _instance; }
        }

        private void Awake()
        {
            if (_instance == null)
            {
                _instance = this;
            }
            DontDestroyOnLoad(this);
        }

        /// <summary>
        /// Null when the id is not in the catalogue.
        /// </summary>
        public BackgroundItem GetBackgroundById(int id)
        {
            foreach (BackgroundItem item in BackgroundItems)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public SleeveCardItem GetCardSleeveById(int id)
        {
            foreach (SleeveCardItem item in CardSleeveItems)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public GemItem GetGemItemById(string skuId)
        {
            foreach (GemItem item in GemItems)
            {
                if (item.SkuId == skuId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
