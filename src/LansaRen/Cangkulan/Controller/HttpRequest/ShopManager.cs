/*
 * Loads the shop as a chain of asynchronous steps, and handles using and buying its items. The
 * coin pack response builds the gem list and registers SKUs. In-app purchase setup or an inventory
 * query follows, and the callback registered with InAppPurchaseManager restarts item loading. For
 * each tag set, a shop item list request goes out and a coroutine requests each item's pack one at
 * a time. Once every tag set is loaded, the background and sleeve views are built and the window
 * opens. OpenShopWindow resumes from the first step whose flag is unset. Callbacks share
 * _loadedTags, _currentItemDataRequest and _buyingItemIndex, so the steps assume one request at a
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LansaRen.PHPServerConn;
using LansaRen.PHPServerConn.Data;
using LansaRen.PHPServerConn.HttpRequest.Payment;
using LansaRen.Cangkulan.Model.Multiplayer;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.Cangkulan.Model;
using LansaRen.PHPServerConn.HttpRequest.Shop;
using LansaRen.Cangkulan.View;
using CodeStage.AntiCheat.ObscuredTypes;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.View.Multiplayer;
using Cangkulan.Controller;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
    public class ShopManager : MonoBehaviour
    {
        /// <summary>
        /// Each entry is the tag set for one shop item list request. Index 0 holds the background
        /// tags and index 1 the sleeve tags, matching the Item values that _loadedTags is compared
        /// against.
        /// </summary>
        private List<string[]> tags;
        private string[] _currentProcessedTags;
        /// <summary>
        /// Index into tags of the set being loaded. Reaching _itemTypeAmount means every list is
        /// built.
        /// </summary>
        private int _loadedTags;
        private int _itemTypeAmount;

        [SerializeField]
        private PaymentItemViewManager _gemViewManager = null;

        [SerializeField]
        private ShopItemViewManager _backgroundViewManager = null;

        [SerializeField]
        private ShopItemViewManager _sleeveViewManager = null;

        [SerializeField]
        private ShopWindowViewer _shopWindowView = null;

        /// <summary>
        /// These three flags let OpenShopWindow skip the steps already finished: coin packs, in-app
        /// purchase setup, and the one-time building of the gem view.
        /// </summary>
        private bool _isInitializedCoin;
        private bool _isInitializedInAppPurchase;
        private bool _hasGenerateCoinView;

        /// <summary>
        /// Handshake between DoSendShopItemPack and the pack callbacks. The coroutine clears it
        /// before each request and waits until a callback sets it.
        /// </summary>
        private bool _isRequestItemPackDone;
        private bool _isInitializedItem;
        private ItemData[] _itemDataListRequest;
        /// <summary>
        /// The item whose pack request is in flight. The pack callback reads its Id and AmountOwned
        /// to build the ShopItem.
        /// </summary>
        private ItemData _currentItemDataRequest;

        private List<ShopItem> _backgroundList = null;
        private List<ShopItem> _sleeveCardList = null;

        /// <summary>
        /// Both dictionaries are keyed by (int)Item. BuyItem and the purchase callback index them
        /// with the opened tab number, so a tab with no entry throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, List<ShopItem>> _itemDictionary;
        private Dictionary<int, ShopItemViewManager> _itemViewDictionary;
        private GetCoinPackRequest _coinPackRequest;
        private GetShopItemListRequest _shopItemListRequest;
        private GetShopItemPackRequest _shopItemPackRequest;
        private PurchaseItemPackRequest _purchaseRequest;
        /// <summary>
        /// Position of the item being bought or used. It is set in BuyItem and read in the purchase
        /// callback, and it indexes both the data list and the view manager's ItemList, which are
        /// expected to share the same order.
        /// </summary>
        private int _buyingItemIndex;

        private int _tab;

        /// <summary>
        /// Static, so the list is shared by every ShopManager. Entry 0 is the free gem item and the
        /// coin packs follow it.
        /// </summary>
        private static PaymentItem[] ListPaymentItem;

        private enum Item
        {
            Background = 0,
            Sleeve = 1,
        }
        /// <summary>
        /// Creates the request objects and hooks their callbacks before any request can be sent.
        /// The InAppPurchaseManager instance must already exist here.
        /// </summary>
        void Awake()
        {
            tags = new List<string[]>();
            tags.Add(new string[] { "background" });
            tags.Add(new string[] { "sleeve" });

            _coinPackRequest = new GetCoinPackRequest();
            _coinPackRequest.OnGetCoinPackRequestComplete = OnGetCoinPackRequestComplete;
            _coinPackRequest.OnRequestErrorEvent = OnFailedRequest;

            _shopItemListRequest = new GetShopItemListRequest();
            _shopItemListRequest.OnGetShopItemsRequestComplete = OnGetShopItemListRequestComplete;

            _shopItemPackRequest = new GetShopItemPackRequest();
            _shopItemPackRequest.OnGetShopItemPackRequestComplete = OnGetShopItemPackRequestComplete;
            _shopItemPackRequest.OnRequestErrorEvent = OnFailedItemPackRequest;

            _purchaseRequest = new PurchaseItemPackRequest();
            _purchaseRequest.OnGetitemPackRequestComplete = OnGetitemPackRequestComplete;
            _purchaseRequest.OnRequestErrorEvent = OnFailedRequest;

            _backgroundViewManager.BuyItemAction = BuyItem;
            _sleeveViewManager.BuyItemAction = BuyItem;
            // Gem purchases go straight to InAppPurchaseManager rather than through BuyItem, which
            // only handles backgrounds and sleeves.
            _gemViewManager.BuyItemAction = InAppPurchaseManager.Instance.BuyItem;           
            InAppPurchaseManager.Instance.OnInitInAppPurchaseItemCompleted = OnInitInAppPurchaseItemCompleted;

            // Two, one per tag set; CheckShopItemListInitialization stops loading once _loadedTags
            // reaches this value.
            _itemTypeAmount = tags.Count;
        }
        void Start()
        {
            // The dictionary holds these same list objects. Clearing them in
            // OnInitInAppPurchaseItemCompleted rather than replacing them keeps the dictionary
            // entries valid.
            _backgroundList = new List<ShopItem>();
            _sleeveCardList = new List<ShopItem>();

            _itemDictionary = new Dictionary<int, List<ShopItem>>();

            _itemDictionary.Add((int)Item.Background, _backgroundList);
            _itemDictionary.Add((int)Item.Sleeve, _sleeveCardList);

            _itemViewDictionary = new Dictionary<int, ShopItemViewManager>();
            _itemViewDictionary.Add((int)Item.Background, _backgroundViewManager);
            _itemViewDictionary.Add((int)Item.Sleeve, _sleeveViewManager);

            NetworkController.Instance.OnItemUse += OnItemUse;
        }
        /// <summary>
        /// Unhooks both callbacks so neither managing singleton calls into this object after it is
        /// destroyed.
        /// </summary>
        void OnDestroy()
        {
            NetworkController.Instance.OnItemUse -= OnItemUse;

            InAppPurchaseManager.Instance.OnInitInAppPurchaseItemCompleted = null;
        }
        /// <summary>
        /// Shows a loading notice, then resumes initialization at the first unfinished step;
        /// OpenWindow closes the notice at the end of the chain. For example, with coins and in-app
        /// purchases ready but items not loaded, item loading restarts from the first tag set. The
        /// tab is stored for the final OpenWindow call.
        /// </summary>
        public void OpenShopWindow(int tab)
        {
            Debug.LogFormat("Open shop window {0}", tab);
           
            LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");

            _tab = tab;

            if (!_isInitializedCoin)
            {
                Debug.Log("send coin pack request");
                _coinPackRequest.SendRequest();         
            }
            else {
                if (!_isInitializedInAppPurchase)
                {
                    CheckInAppPurchaseInitialization();
                }
                else
                {
                    if (!_isInitializedItem)
                    {
                        Debug.Log("OnInitInAppPurchaseItemCompleted 1");
                        OnInitInAppPurchaseItemCompleted();
                    }
                    else
                    {
                        OpenWindow(_tab);
                    }
                }
            }
        }

        /// <summary>
        /// The gem view is built only once, from the ListPaymentItem filled by the coin pack
        /// response. After that, either in-app purchases are set up or, if that is already done,
        /// the inventory is queried.
        /// </summary>
        private void CheckInAppPurchaseInitialization()
        {
            Debug.Log("CheckInAppPurchaseInitialization");
            if (!_hasGenerateCoinView)
            {
                Debug.Log("gem already generated");
                _gemViewManager.GenereteItem(ListPaymentItem);
                _hasGenerateCoinView = true;
            }

            if (!InAppPurchaseManager.Instance.IsInitialized)
            {
                Debug.Log("init in app purchase Android");
                InAppPurchaseManager.Instance.InitOpenIAB();
            }
            else
            {
                Debug.Log("querying inventory...");

                InAppPurchaseManager.Instance.QueryInventory();
            }
        }

        /// <summary>
        /// Handles one tag set per call. It is called first from OnInitInAppPurchaseItemCompleted
        /// and then again by DoSendShopItemPack after each set. For example, _loadedTags 0 loads
        /// backgrounds, 1 loads sleeves, and 2 builds both views and opens the window.
        /// </summary>
        private void CheckShopItemListInitialization()
        {
            Debug.Log("check shop item list initlization");
            if (_loadedTags < _itemTypeAmount)
            {
                _currentProcessedTags = tags[_loadedTags];

                if (_loadedTags == (int)Item.Background)
                {
                    // A default entry with ItemId -1 and ItemPackId -1 goes first in the list,
                    // always owned and free. A selected id of -1 marks it used, and BuyItem finds
                    // it through pack id -1.
                    ShopItem b = new ShopItem();
                    b.ItemId = -1;
                    b.ItemPackId = -1;
                    b.IsOwned = true;
                    b.Image = ShopItemManager.Instance.GetBackgroundById(b.ItemId).Icon;
                    b.IsUsed = (int)MyData.Instance.SelectedTable == b.ItemId;
                    b.Description = "Default Background";
                    b.Name = "Default Background";
                    b.Price = 0;
                    _backgroundList.Add(b);
                }
                else if (_loadedTags == (int)Item.Sleeve)
                {
                    ShopItem b = new ShopItem();
                    b.ItemId = -1;
                    b.ItemPackId = -1;
                    b.IsOwned = true;
                    b.Image = ShopItemManager.Instance.GetCardSleeveById(b.ItemId).Icon;
                    b.IsUsed = (int)MyData.Instance.SelectedSleeve == b.ItemId;
                    b.Description = "Default Sleeve";
                    b.Name = "Default Sleeve";
                    b.Price = 0;
                    _sleeveCardList.Add(b);
                }
                Debug.Log("send shop item list request, tags index : " + _loadedTags);
                // Only builds text for the log, such as "background, " for the background set.
                string currentTag = string.Empty;
                int len = _currentProcessedTags.Length;
                for (int i = 0; i < len; i++)
                {
                    currentTag += _currentProcessedTags[i] + ", ";
                }
                Debug.LogFormat("load tags : {0}", currentTag);
                _shopItemListRequest.SendRequest(_currentProcessedTags);
            }
            else
            {
                Debug.Log("shop initialization done");
                _isInitializedItem = true;
                // add background to the list
                _backgroundViewManager.GenereteItem(_backgroundList.ToArray());
                // add sleeve card to the list
                _sleeveViewManager.GenereteItem(_sleeveCardList.ToArray());
                OpenWindow(_tab);
            }
        }

        /// <summary>
        /// The pack id comes from the clicked view, and the list comes from the currently opened
        /// tab. An owned item that is not in use becomes used, and one already in use is reset to
        /// the default. An unowned item sends a purchase request if the local gem count covers the
        /// price. The shared index is stored so OnGetitemPackRequestComplete can find the item
        /// later.
        /// </summary>
        private void BuyItem(int packId)
        {
            int openedTab = _shopWindowView.OpenedTab;
            Debug.Log("buy pack id " + packId + ", tab : " + openedTab);
            List<ShopItem> data = _itemDictionary[openedTab];
            if (data != null)
            {
                _buyingItemIndex = FindIndexShopItemByItemPackId(data, packId);
                if (_buyingItemIndex != -1)
                {
                    ShopItem selectedItem = data[_buyingItemIndex];
                    if (selectedItem != null)
                    {
                        if (selectedItem.IsOwned)
                        {
                            // activate background or card sleeve
                            if (!selectedItem.IsUsed)
                            {
                                if (openedTab == (int)Item.Background)
                                {
                                    Debug.Log("use background " + selectedItem.ItemId);
                                    NetworkController.Instance.ChangeTableBackground(selectedItem.ItemId);

                                    // UseItem marks this item used and updates every button before
                                    // the choice is saved locally and reported to analytics.
                                    UseItem(data, _itemViewDictionary[openedTab], selectedItem);

                                    MyData.Instance.SelectedTable = selectedItem.ItemId;
                                    MyDataManager.Instance.MyDataUpdate();

                                    CangkulanAnalytics.SendUseItemAnalytics(selectedItem.ItemId.ToString());
                                }
                                else if (openedTab == (int)Item.Sleeve)
                                {
                                    Debug.Log("use seleve " + selectedItem.ItemId);
                                    NetworkController.Instance.ChangeCardSleeve(selectedItem.ItemId);

                                    UseItem(data, _itemViewDictionary[openedTab], selectedItem);

                                    MyData.Instance.SelectedSleeve = selectedItem.ItemId;
                                    MyDataManager.Instance.MyDataUpdate();

                                    CangkulanAnalytics.SendUseItemAnalytics(selectedItem.ItemId.ToString());
                                }
                                else
                                {
                                    Debug.LogError("tab " + openedTab + ", not defined");
                                }
                            }
                            else
                            {
                                // unactivate
                                if (openedTab == (int)Item.Background)
                                {
                                    Debug.Log("cancel use background " + selectedItem.ItemId);
                                    // The viewer at the same index is only checked for null before
                                    // the reset goes ahead.
                                    ShopItemViewer viewer = _backgroundViewManager.ItemList[_buyingItemIndex];
                                    if (viewer != null)
                                    {
                                        NetworkController.Instance.ChangeTableBackground(-1);

                                        // The placeholder carries only ItemId -1. UseItem matches
                                        // by ItemId, so the default entry becomes the used one.
                                        selectedItem = new ShopItem();
                                        selectedItem.ItemId = -1;
                                        UseItem(data, _itemViewDictionary[openedTab], selectedItem);

                                        MyData.Instance.SelectedTable = -1;
                                        MyDataManager.Instance.MyDataUpdate();                                        
                                    }
                                    else
                                    {
                                        Debug.LogError("item view null");
                                    }
                                }
                                else if (openedTab == (int)Item.Sleeve)
                                {
                                    Debug.Log("cancel use seleve " + selectedItem.ItemId);
                                    ShopItemViewer viewer = _sleeveViewManager.ItemList[_buyingItemIndex];
                                    if (viewer != null)
                                    {
                                        NetworkController.Instance.ChangeCardSleeve(-1);

                                        selectedItem = new ShopItem();
                                        selectedItem.ItemId = -1;
                                        UseItem(data, _itemViewDictionary[openedTab], selectedItem);

                                        MyData.Instance.SelectedSleeve = -1;
                                        MyDataManager.Instance.MyDataUpdate();                                       
                                    }
                                    else
                                    {
                                        Debug.LogError("item view null");
                                    }
                                }
                                else
                                {
                                    Debug.LogError("tab " + openedTab + ", not defined");
                                }
                            }
                        }
                        else
                        {
                            MenuController instance = MenuController.Instance;
                            if (instance != null)
                            {
                                int price;
                                // Inside a game room, the room's MinimalBetting is added to the
                                // price. For example, price 50 with a minimal bet of 100 needs 150
                                // gems. The request itself sends only the pack id.
                                if (instance.IsInGameRoom)
                                {
                                    price = selectedItem.Price + NetworkController.Instance.CurrentRoomProperties.MinimalBetting;
                                }
                                else
                                {
                                    price = selectedItem.Price;
                                }
                                Debug.Log("tring to buy item : " + packId + ", price : " + price);
                                if (MyData.Instance.Gem >= price)
                                {
                                    Debug.Log("send purchase request " + packId);
                                    LoadingNotificationManager.Instance.ShowNotification("Menunggu respon server...");
                                    _purchaseRequest.SendRequest(packId);
                                }
                                else
                                {
                                    Debug.Log("money not enough " + packId);
                                    
                                    WarningNotificationManager.Instance.ShowNotification("Gem tidak cukup");
                                }
                            }
                            else
                            {
                                Debug.LogError("menu controller null");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Selected item null");
                    }
                }
                else
                {
                    Debug.LogError("item will buy not found");
                }
            }
            else
            {
                Debug.LogError("item not define in dictionary");
            }

            Debug.Log("buy pack id done" + packId);
        }

        /// <summary>
        /// Ends the opening chain: it selects the tab, closes the loading notice, then shows the
        /// shop through the menu navigation.
        /// </summary>
        private void OpenWindow(int tab)
        {
            Debug.Log("open window " + tab);
            _shopWindowView.OpenTab(tab);
            LoadingNotificationManager.Instance.CloseNotification();

            MainMenuNavigation.Instance.OpenShopWindow();
        }

        /// <summary>
        /// Linear search that returns the first index whose ItemId matches, or -1 when none does.
        /// </summary>
        private int FindIndexShopItemByItemId(List<ShopItem> item, int itemId)
        {
            int len = item.Count;
            int index = -1;
            for (int i = 0; i < len; i++)
            {
                if (item[i].ItemId == itemId)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Returns the first match, or -1. Within one list, pack id -1 matches only the default
        /// entry.
        /// </summary>
        private int FindIndexShopItemByItemPackId(List<ShopItem> item, int itemPackId)
        {
            int len = item.Count;
            Debug.Log("FindIndexShopItemByItemPackId, length : " + len);
            int index = -1;
            for (int i = 0; i < len; i++)
            {
                Debug.Log("item pack id : " + item[i].ItemPackId);
                if (item[i].ItemPackId == itemPackId)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }
        /// <summary>
        /// Walks the data list and the view list in parallel by index, so both must have the same
        /// count. Otherwise nothing changes and an error is logged. The entry whose ItemId matches
        /// gets IsUsed and a cancel button. Every other entry is cleared, and only owned ones get a
        /// use button, so unowned entries keep their buy button.
        /// </summary>
        private void UseItem(List<ShopItem> data, ShopItemViewManager viewManager, ShopItem item) {
            if (data != null && viewManager != null && item != null)
            {
                int dlen = data.Count;
                int vlen = viewManager.ItemList.Count;
                if (dlen == vlen)
                {
                    ShopItem sitem;
                    ShopItemViewer viewer;
                    for (int i = 0; i < dlen; i++)
                    {
                        sitem = data[i];
                        viewer = viewManager.ItemList[i];
                        if (sitem.ItemId == item.ItemId)
                        {
                            sitem.IsUsed = true;
                            viewManager.SetCancelUseButton(viewer);
                        }
                        else
                        {
                            sitem.IsUsed = false;
                            if (sitem.IsOwned)
                            {
                                viewManager.SetUseButton(viewer);
                            }
                        }
                    }
                }
                else
                {
                    Debug.LogError("data length and data view length not same");
                }
            }
            else
            {
                Debug.LogError("data, view, or item null");
            }
        }


        /// <summary>
        /// The gem list gets one slot more than the packs, with the free item at index 0. For
        /// example, 3 packs give 4 entries, and pack i goes to slot i+1. The SKU list is cleared
        /// first so a repeated response does not add duplicates. The coin flag is then set and the
        /// chain continues.
        /// </summary>
        private void OnGetCoinPackRequestComplete(CoinPackData[] dataList)
        {
            int len = dataList.Length;
            ListPaymentItem = new PaymentItem[len + 1];

            InAppPurchaseManager.Instance.ListInAppPurchaseItemSku.Clear();
            PaymentItem item = new PaymentItem();
            item.Id = string.Empty;
            item.Name = "Free Gem";
            item.Description = "Free gem, after watch video";
            item.Price = 0;
            item.Image = ShopItemManager.Instance.GetGemItemById("Free").Icon;
            ListPaymentItem[0] = item;
            CoinPackData data;
            for (int i = 0; i < len; i++)
            {
                data = dataList[i];
                Debug.Log("add product item  sku id : " + data.SkuId);
                InAppPurchaseManager.Instance.AddSKU(data.SkuId);

                item = new PaymentItem();
                item.Id = data.SkuId;
                item.Name = data.Name;
                item.Description = "add gem +" + data.CoinAmount;
                item.Price = data.Price;
                item.Image = ShopItemManager.Instance.GetGemItemById(data.SkuId).Icon;
                ListPaymentItem[i+1] = item;
                Debug.Log(i + ". " + item.ToString());
                InAppPurchaseManager.Instance.ListInAppPurchaseItemSku.Add(data.SkuId);
            }
            _isInitializedCoin = true;
            Debug.Log("list payment length " + len);
            CheckInAppPurchaseInitialization();
        }

        /// <summary>
        /// Marks in-app purchases ready and restarts item loading from the background tag set.
        /// OpenShopWindow also calls it directly when items have not finished loading.
        /// </summary>
        private void OnInitInAppPurchaseItemCompleted()
        {
            Debug.Log("OnInitPurchaseItemCompleted");

            _isInitializedInAppPurchase = true;
            // check item list
            _loadedTags = (int)Item.Background;
            // Rebuilt from the start: the inventory query after a gem purchase calls back here again.
            _backgroundList.Clear();
            _sleeveCardList.Clear();
            CheckShopItemListInitialization();
        }

        /// <summary>
        /// A null item list closes the notice and leaves _isInitializedItem false, so the next
        /// OpenShopWindow restarts item loading.
        /// </summary>
        private void OnGetShopItemListRequestComplete(ShopItemsActionResult result)
        {
            Debug.Log("get shop item list request complete, tags : " + _loadedTags);
            if (result.Items != null)
            {
                _itemDataListRequest = result.Items;
                StartCoroutine(DoSendShopItemPack());
            }
            else
            {
                Debug.LogError("item data list null");
                LoadingNotificationManager.Instance.CloseNotification();
            }
        }

        /// <summary>
        /// Expects exactly one pack per item. It merges the item data (Id, AmountOwned) with the
        /// pack data (Id, name, description, price), picks the icon by the current tag, and appends
        /// the result to that tag's list. Any other count, or null, skips the item.
        /// </summary>
        private void OnGetShopItemPackRequestComplete(ItemPackData[] dataList)
        {
            Debug.Log("OnGetShopItemPackRequestComplete ");
            if (dataList != null)
            {
                int len = dataList.Length;
                if(len == 1)
                {
                    Debug.Log("convert item pack data");
                    ItemPackData data = dataList[0];
                    ShopItem item = new ShopItem();
                    item.ItemId = _currentItemDataRequest.Id;
                    item.ItemPackId = data.Id;
                    item.Name = data.Name;
                    item.Description = data.Desc;
                    item.Price = data.Price;
                    if(_loadedTags == (int)Item.Background)
                    {
                        item.Image = ShopItemManager.Instance.GetBackgroundById(item.ItemId).Icon;
                    }
                    else if(_loadedTags == (int)Item.Sleeve)
                    {
                        item.Image = ShopItemManager.Instance.GetCardSleeveById(item.ItemId).Icon;
                    }

                    // Any amount above zero counts as owned. An owned item is used when its ItemId
                    // equals the saved selection for its tag.
                    if (_currentItemDataRequest.AmountOwned > 0)
                    {
                        item.IsOwned = true;
                        if (_loadedTags == (int)Item.Background)
                        {
                            if ((int)MyData.Instance.SelectedTable == item.ItemId)
                            {
                                item.IsUsed = true;
                            }
                            else
                            {
                                item.IsUsed = false;
                            }
                            Debug.Log("background " + item.ItemId + " used status : " + item.IsUsed);
                        }
                        else if (_loadedTags == (int)Item.Sleeve)
                        {

                            if ((int)MyData.Instance.SelectedSleeve == item.ItemId)
                            {
                                item.IsUsed = true;
                            }
                            else
                            {
                                item.IsUsed = false;
                            }
                            Debug.Log("sleeve " + item.ItemId + " used status : " + item.IsUsed);
                        }
                        else
                        {
                            Debug.LogError("not define loaded tag : " + _loadedTags);
                        }                    
                    }
                    else
                    {
                        item.IsOwned = false;
                    }

                    if (_loadedTags == (int)Item.Background)
                    {
                        Debug.Log(item.ToString() + "to background list");
                        _backgroundList.Add(item);
                    }
                    else if (_loadedTags == (int)Item.Sleeve)
                    {
                        Debug.Log(item.ToString() + "to sleeve list");
                        _sleeveCardList.Add(item);
                    }
                    else
                    {
                        Debug.LogError("not define loaded tag : " + _loadedTags);
                    }
                }
                else
                {
                    Debug.LogError("item packdata more or less than 1, id " + _currentItemDataRequest.Id);
                }
            }
            else
            {
                Debug.LogError("data List null item data id : " + _currentItemDataRequest.Id);
            }
            
            // Set on every path so the coroutine moves to the next item even when this one was
            // skipped.
            _isRequestItemPackDone = true;
            Debug.Log("request item pack " + _currentItemDataRequest.Id + " done");
        }

        
        #region OnFailedRequest
        /// <summary>
        /// Shared by coin pack and purchase errors. A failed coin pack request leaves
        /// _isInitializedCoin false, so the next OpenShopWindow sends it again.
        /// </summary>
        private void OnFailedRequest(int errorCode)
        {
            Debug.Log("error " + errorCode);
            LoadingNotificationManager.Instance.CloseNotification();
            WarningNotificationManager.Instance.ShowNotification("error : " + errorCode);
        }

        private void OnFailedItemPackRequest(int errorCode)
        {
            OnFailedRequest(errorCode);
            // Like a bad response, a failed request lets the waiting coroutine move on to the next
            // item.
            _isRequestItemPackDone = true;
        }
        #endregion
        /// <summary>
        /// userCoin is the balance after purchase and replaces the local gem count. The item is
        /// found through the opened tab and _buyingItemIndex, so both must still be the values
        /// BuyItem used. The bought item becomes owned and gets a use button, but it is not put
        /// into use.
        /// </summary>
        private void OnGetitemPackRequestComplete(int userCoin)
        {
            Debug.Log("OnGetitemPackRequestComplete, prev coin : " + MyData.Instance.Gem + ", after coin : " + userCoin);
            int openedTab = _shopWindowView.OpenedTab;
            LoadingNotificationManager.Instance.CloseNotification();
            MyData.Instance.Gem = userCoin;
            MyDataManager.Instance.MyDataUpdate();
            List<ShopItem> data = _itemDictionary[openedTab];
            if (data != null)
            {
                ShopItem item = data[_buyingItemIndex];
                if (item != null)
                {
                    item.IsOwned = true;
                    CangkulanAnalytics.SendBuyItemAnalytics(item.ItemId.ToString());
                    Debug.Log("update inventory : " + item.ToString());
                }
            }
            else
            {
                Debug.LogError("item bought not defined dictionary");
            }
            ShopItemViewManager itemView = _itemViewDictionary[openedTab];
            if (itemView != null)
            {
                Debug.Log("update view " + ((Item)openedTab).ToString() + ", index " + _buyingItemIndex);
                ShopItemViewer viewer = itemView.ItemList[_buyingItemIndex];
                itemView.SetUseButton(viewer);
            }
            else
            {
                Debug.LogError("item bought view not defined dictionary");
            }
        }

        /// <summary>
        /// Only logs the event it subscribes to in Start.
        /// </summary>
        private void OnItemUse(int idused, ItemType type)
        {
            Debug.Log("use item : " + type.ToString() + ", id : " + idused);
        }

        /// <summary>
        /// Requests packs one at a time, because each callback reads the shared
        /// _currentItemDataRequest. For example, 3 items mean three requests, each waited on. After
        /// the loop, the tag index advances and one more frame passes before the next tag set or
        /// the final step runs. An empty item array skips straight to advancing the tag index.
        /// </summary>
        IEnumerator DoSendShopItemPack()
        {            
            Debug.Log("do shop item pack");       
            int itemDataMustLoadedLength = _itemDataListRequest.Length;
            Debug.Log("item mustbe loaded " + itemDataMustLoadedLength);

            for (int i = 0; i < itemDataMustLoadedLength; i++)
            {
                _currentItemDataRequest = _itemDataListRequest[i];
                _isRequestItemPackDone = false;
                Debug.Log("item - " + i + " send item pack request " + _currentItemDataRequest.Id);
                _shopItemPackRequest.SendRequest(_currentItemDataRequest.Id);
                // Waits a frame at a time until the pack callback or its error handler sets the
                // flag.
                while (!_isRequestItemPackDone)
                {
                   yield return null;
                }
            }
            Debug.Log("loaded tags : " + _loadedTags + " done");
            _loadedTags++;
            yield return null;
            CheckShopItemListInitialization();
        }
    }
}
