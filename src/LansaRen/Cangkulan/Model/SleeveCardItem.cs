/*
 * A serializable sleeve entry pairing an id with an icon sprite and a sleeve picture sprite, each
 * readable and writable through a property.
 */
using UnityEngine;
using System;

namespace LansaRen.Cangkulan.Model{
	[Serializable]
    public class SleeveCardItem 
    {
		/// <summary>
		/// SerializeField lets Unity save these private fields and show them in the Inspector.
		/// </summary>
		[SerializeField]
		private int _id;
		[SerializeField]
		private Sprite _icon;
		[SerializeField]
		private Sprite _sleevePicture;

		public SleeveCardItem ()
		{

		}

		public int Id {
			get {
				return _id;
			}
			set {
				_id = value;
			}
		}

		public Sprite Icon {
			get {
				return _icon;
			}
			set {
				_icon = value;
			}
		}

		public Sprite SleevePicture {
			get {
				return _sleevePicture;
			}
			set {
				_sleevePicture = value;
			}
		}
    }
}
