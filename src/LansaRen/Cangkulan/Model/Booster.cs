/*
 * Boosters, where NotDefined is -1 and Wild through Balance are 0 to 3.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public enum Booster
    {
        NotDefined=-1,
        Wild, AddRound, Exchange, Balance
    }
}
