/*
 * Serializable item edited in the Unity inspector: an id, an icon, a prefab and four booster
 * amounts. The properties read and write the serialized fields directly, with no checks. The four
 * amounts carry the same names as the Deck constructor's booster parameters. That constructor
 * takes them in the order wild, add round, exchange, balance.
 */
using System;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    [Serializable]
    public class BackgroundItem
    {
        [SerializeField]
        private int _id;
        
        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private GameObject _backgroundPrefab;

        /// <summary>
        /// No range is enforced. If an amount reaches Deck, a zero or negative value adds no
        /// booster cards, because the loop in InitBooster never runs.
        /// </summary>
        [SerializeField]
        private int _wildBoosterAmount;

        [SerializeField]
        private int _addRoundBoosterAmount;

        [SerializeField]
        private int _balanceBoosterAmount;

        [SerializeField]
        private int _exchangeBoosterAmount;
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public Sprite Icon
        {
            get { return _icon; }
            set { _icon = value; }
        }

        public GameObject BackgroundPrefab
        {
            get { return _backgroundPrefab; }
            set { _backgroundPrefab = value; }
        }

        public int WildBoosterAmount
        {
            get { return _wildBoosterAmount; }
            set { _wildBoosterAmount = value; }
        }

        public int AddRoundBoosterAmount
        {
             get { return _addRoundBoosterAmount; }
            set { _addRoundBoosterAmount = value; }
        }

        public int BalanceBoosterAmount
        {
             get { return _balanceBoosterAmount; }
            set { _balanceBoosterAmount = value; }
        }

        public int ExchangeBoosterAmount
        {
             get { return _exchangeBoosterAmount; }
            set { _exchangeBoosterAmount = value; }
        }
    }
}
