/*
 * Serializable pair edited in the Unity inspector that links a SKU id string to a sprite icon. The
 * properties read and write the serialized fields.
 */
using System;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    [Serializable]
    public class GemItem
    {
        [SerializeField]
        private string _skuId;
        
        [SerializeField]
        private Sprite _icon;

        public string SkuId
        {
            get { return _skuId; }
            set { _skuId = value; }
        }

        public Sprite Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }
        
    }
}
