/*
 * Holds a fixed table of four booster prices, read by index.
 */
using UnityEngine;
namespace LansaRen.Cangkulan.Model{
    public class PriceManager
    {
        public PriceManager ()
        {
        }
        public static readonly int[] BoosterPrice = new int[4]{10000, 6000, 7500, 6000};
    }
}
