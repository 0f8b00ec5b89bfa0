/*
 * Serializable record of one payment item's sprite, identifier, name, description and float price.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Model.Multiplayer
{
    [System.Serializable]
    public class PaymentItem
    {

		public Sprite Image;
		public string Id;
		public string Name;
		public string Description;
		public float Price;

		public override string ToString ()
		{
			// Builds a one-line text form; Image is left out.
			return "id : " + Id + ", name : " + Name + ", Description : " + Description + ", Price : " + Price;
		}
	}
}
