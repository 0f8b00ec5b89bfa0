/*
 * Client-side copy of a room's settings, plus the list of actors in that room. The constructor
 * reads the settings from a server property pair. After that the getters expose them read-only,
 * and the Set methods change the name, minimum betting and password one field at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Cangkulan.Controller
{
	[Serializable]
	public class RoomProperties
	{
		[SerializeField]
		private string
			_roomName;
		[SerializeField]
		private int _maxPlayer;
		[SerializeField]
		private bool _isVisible;
		[SerializeField]
		private string _password;
		[SerializeField]
		private int _minimalBetting;
		[SerializeField]
		private bool _isPassword;

		public List<ActorProperties> Actors=new List<ActorProperties>();

		/// <summary>
		/// Expects properties.Value to be a Hashtable keyed by bytes 247, 255, 254, 68 and 67. The
		/// int and bool entries are unboxed directly, so a missing entry or one of a different type
		/// throws.
		/// </summary>
		public RoomProperties(KeyValuePair<byte,object> properties){
			Hashtable tmp = (Hashtable)properties.Value;
			_roomName = tmp[(byte)247].ToString();
			_maxPlayer = (int)tmp[(byte)255];
			_isVisible = (bool)tmp[(byte)254];
			_minimalBetting = (int)tmp[(byte)68];
			_password = tmp[(byte)67].ToString();
			_isPassword = _password != string.Empty;
		}

		public string RoomName {
			get{return _roomName;}
		}
		public int MaxPlayer { 
			get{ return _maxPlayer; }
		}
		public bool IsVisible {
			get{ return _isVisible; }
		}
		public int MinimalBetting { 
			get{ return _minimalBetting; }
		}
		/// <summary>
		/// Recomputed from _password on every read, so it follows SetPassword; _isPassword is set
		/// only in the constructor.
		/// </summary>
		public bool IsPassword {
			get{ return _password != string.Empty; }
		}
		/// <summary>
		/// Clears only the name, player cap and visibility; the password, betting value and Actors
		/// are left as they were.
		/// </summary>
		internal void Restart()
		{
			_roomName = string.Empty;
			_maxPlayer = 0;
			_isVisible = false;
		}

		public void SetPassword(string password){
			this._password=password;
		}
		public string GetPassword(){
			return this._password;
		}
		public void SetRoomName(string roomName){
			this._roomName=roomName;
		}
		public void SetGem(int gem){
			this._minimalBetting=gem;
		}
		/// <summary>
		/// Keys use the same numbers as the constructor. Key 68 goes through int.Parse, so
		/// non-numeric text throws, and any other key is ignored.
		/// </summary>
		public void SetProperties(int key,string value){
			switch(key){
			case 247:
				SetRoomName(value);
				break;
			case 68:
				SetGem(int.Parse(value));
				break;
			case 67:
				SetPassword (value);
				break;
			}
		}
	}
}
