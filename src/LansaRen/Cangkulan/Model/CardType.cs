using LansaRen.Cangkulan.View;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public enum CardType
    {
        /// <summary>
        /// Wild is 4 here but 0 in Booster, so a numeric cast between the two enums maps by number
        /// and not by name.
        /// </summary>
        Diamond, Clove, Heart, Spade, Wild, AddRound, Exchange, Balance
    }
}
