/*
 * A serializable shop entry holding an item's sprite, ids, name, description, price and whether
 * the item is owned and in use. Every property reads or writes its backing field with no checks,
 * so any value, including null strings and negative prices, is stored as given. ToString builds a
 * one-line summary for logging that leaves out the sprite and the pack id.
 */
using UnityEngine;
using System;

namespace LansaRen.Cangkulan.Model.Multiplayer {
	[Serializable]
	public class ShopItem {
		private Sprite _image;
		private int _itemId;
		private int _itemPackId;
		private string _name;
		private string _description;
		private int _price;
		private bool _isOwned;
		private bool _isUsed;

		public ShopItem ()
		{

		}

		public Sprite Image {
			get {
				return _image;
			}
			set {
				_image = value;
			}
		}

		public int ItemId {
			get {
				return _itemId;
			}
			set {
				_itemId = value;
			}
		}

		public int ItemPackId {
			get {
				return _itemPackId;
			}
			set {
				_itemPackId = value;
			}
		}

		public string Name {
			get {
				return _name;
			}
			set {
				_name = value;
			}
		}

		public string Description {
			get {
				return _description;
			}
			set {
				_description = value;
			}
		}

		public int Price {
			get {
				return _price;
			}
			set {
				_price = value;
			}
		}

		public bool IsOwned {
			get {
				return _isOwned;
			}
			set {
				_isOwned = value;
			}
		}

		public bool IsUsed {
			get {
				return _isUsed;
			}
			set {
				_isUsed = value;
			}
		}
			
		/// <summary>
		/// Mixes property reads with a direct read of _isUsed, which gives the same value since
		/// IsUsed has no logic of its own.
		/// </summary>
		public override string ToString ()
		{
			return "id : " + ItemId + ", name : " + Name + ", Description : " + Description + ", Price : " + Price + ", Is Owned : " + IsOwned + ", is used : " + _isUsed;
		}

	}
}
