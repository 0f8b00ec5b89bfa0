/*
 * Rebuilds the gem shop rows on each GenereteItem call: old rows are destroyed, then one prefab
 * instance per PaymentItem is filled, given a buy listener and placed by the list generator in
 * input order.
 */
using System;
using System.Collections.Generic;
using LansaRen.Cangkulan.Model.Multiplayer;
using LansaRen.Cangkulan.View.Multiplayer;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Gem tab of the shop: a row per gem pack, whose button passes the pack's sku to
    /// BuyItemAction (an empty sku is the free gem entry).
    /// </summary>
    public class PaymentItemViewManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemPrefab;
        [SerializeField]
        private LansaRen.Utility.ListViewVerticalGenerator _listViewGenerator;

        public Action<string> BuyItemAction;

        private List<GameObject> _itemViews = new List<GameObject>();

        public void GenereteItem(PaymentItem[] items)
        {
            // Rows are destroyed, not pooled, so every call starts from fresh instances without
            // listeners.
            foreach (GameObject view in _itemViews)
            {
                Destroy(view);
            }
            _itemViews.Clear();

            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                PaymentItem item = items[i];
                ShopItemViewer viewer = Instantiate(_itemPrefab).GetComponent<ShopItemViewer>();
                viewer.ItemImage.sprite = item.Image;
                viewer.ItemName.text = item.Name;
                viewer.ItemDescription.text = item.Description;
                // The price is written with plain ToString, not the money format the other shop
                // tab uses.
                viewer.ItemPrice.text = item.Price.ToString();
                SetBuyListener(viewer, item.Id);

                _itemViews.Add(viewer.gameObject);
                // The last flag is true only for the final item; with an empty array GenerateList
                // is never called.
                _listViewGenerator.GenerateList(i, viewer.gameObject, i == length - 1);
            }
        }

        /// <summary>
        /// Each row's closure captures its own sku, so rows never share a pack.
        /// </summary>
        private void SetBuyListener(ShopItemViewer viewer, string skuId)
        {
            viewer.ItemButton.onClick.AddListener(() =>
            {
                BuyItemAction(skuId);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
