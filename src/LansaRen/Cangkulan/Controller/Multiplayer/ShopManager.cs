/*
 * Shop tabs (Background 0, Sleeve 1, Gem 2) and a bet callback that takes an amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    [SerializeField]
    public enum ShopTab
    {
        Background,
        Sleeve,
        Gem
    }

    public delegate void BetViewHandler(int amount); 
}
