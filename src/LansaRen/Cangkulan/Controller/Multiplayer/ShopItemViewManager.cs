/*
 * Rebuilds one shop tab per GenereteItem call: old rows are destroyed, then each ShopItem gets a
 * fresh prefab instance with its texts, a button sprite chosen from ownership and use, and a
 * listener that passes the item pack id. ItemList is public and kept in input order, so a caller
 * can later pass ItemList[i] to SetUseButton or SetCancelUseButton to change one row's state
 * without rebuilding.
 */
using System;
using System.Collections.Generic;
using LansaRen.Cangkulan.Model.Multiplayer;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// One shop tab (backgrounds or sleeves): a row per item, in the order given, so ItemList[i]
    /// shows item i. A row's button passes the item's pack id to BuyItemAction; its sprite says
    /// buy, use or cancel use.
    /// </summary>
    public class ShopItemViewManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemPrefab;
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator;
        [SerializeField]
        private Sprite _buySprite;
        [SerializeField]
        private Sprite _useSprite;
        [SerializeField]
        private Sprite _cancelUseSprite;

        public Action<int> BuyItemAction;
        public List<ShopItemViewer> ItemList = new List<ShopItemViewer>();

        public void GenereteItem(ShopItem[] items)
        {
            foreach (ShopItemViewer viewer in ItemList)
            {
                // Destroyed rather than pooled, so each new instance starts with no listeners.
                Destroy(viewer.gameObject);
            }
            ItemList.Clear();

            int length = items.Length;
            for (int i = 0; i < length; i++)
            {
                ShopItem item = items[i];
                ShopItemViewer viewer = Instantiate(_itemPrefab).GetComponent<ShopItemViewer>();
                viewer.ItemImage.sprite = item.Image;
                viewer.ItemName.text = item.Name;
                viewer.ItemDescription.text = item.Description;
                viewer.ItemPrice.text = NumberFormatManager.ToStringMoneyFormat(item.Price);
                // Not owned shows buy and keeps the price; owned and in use shows cancel use;
                // owned and not in use shows use. Both owned cases hide the price.
                if (!item.IsOwned)
                {
                    viewer.ButtonImage.sprite = _buySprite;
                }
                else if (item.IsUsed)
                {
                    SetCancelUseButton(viewer);
                }
                else
                {
                    SetUseButton(viewer);
                }
                // The same listener serves all three states; only the pack id is passed, so the
                // handler must decide whether it is a buy, a use or a cancel.
                SetBuyListener(viewer, item.ItemPackId);

                ItemList.Add(viewer);
                // The last flag is true only for the final item.
                _listViewGenerator.GenerateList(i, viewer.gameObject, i == length - 1);
            }
        }

        /// <summary>
        /// An owned item not in use: the price gives way to the use button.
        /// </summary>
        public void SetUseButton(ShopItemViewer viewer)
        {
            viewer.ButtonImage.sprite = _useSprite;
            viewer.ItemPrice.gameObject.SetActive(false);
            viewer.GemSymbol.gameObject.SetActive(false);
        }

        public void SetCancelUseButton(ShopItemViewer viewer)
        {
            // Same as SetUseButton except for the sprite; neither shows the price again.
            viewer.ButtonImage.sprite = _cancelUseSprite;
            viewer.ItemPrice.gameObject.SetActive(false);
            viewer.GemSymbol.gameObject.SetActive(false);
        }

        private void SetBuyListener(ShopItemViewer viewer, int itemPackId)
        {
            viewer.ItemButton.onClick.AddListener(() =>
            {
                BuyItemAction(itemPackId);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
