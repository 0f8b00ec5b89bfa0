using System;
using System.Collections.Generic;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.Shop
{
    /// <summary>
    /// The shop items carrying any of the tags, with the amount the player owns.
    /// </summary>
    public class GetShopItemListRequest : BaseRequest
    {
        public Action<ShopItemsActionResult> OnGetShopItemsRequestComplete;

        public void SendRequest(string[] tags)
        {
            List<string> fields = new List<string>();
            foreach (string tag in tags)
            {
                fields.Add("tags[]");
                fields.Add(tag);
            }
            PostResult(Setting.shopItemListPath, OnGetShopItemsRequestComplete, fields.ToArray());
        }
    }
}
