/*
 * Copies another actor's profile picture, name, level, gems, win count and table-background and
 * card-sleeve item ids once, at construction, into private fields exposed through plain get/set
 * properties. The properties never consult the actor again, so setting one changes only this
 * snapshot.
 */
using Cangkulan.Controller;
using UnityEngine;

namespace LansaRen.Cangkulan.Model
{
    public class OtherData
    {

		private string _name;
		private int _level;
		private int _gem;
		private int _win;

		private int _selectedTable, _selectedSleeve;
		private Texture2D _profilePicture;

		/// <summary>
		/// The actor is dereferenced right away, so it must not be null.
		/// </summary>
		public OtherData (ActorProperties actor)
		{

			_profilePicture = actor.ProfilePicture;
			_name = actor.ActorName;
			_level = actor.Level;
			_gem = actor.Gems;
			_win = actor.WinCount;

			// Both selections are kept as the integer ids GetItemID returns, not as item objects.
			_selectedTable = actor.GetItemID (ItemType.TableBackground);
			_selectedSleeve = actor.GetItemID (ItemType.CardSleeve);

		}

		public string Name {
			get {
				return this._name;
			}
			set {
				_name = value;
			}
		}

		public int Level {
			get {
				return this._level;
			}
			set {
				_level = value;
			}
		}

		public int Gem {
			get {
				return this._gem;
			}
			set {
				_gem = value;
			}
		}

		public int Win {
			get {
				return this._win;
			}
			set {
				_win = value;
			}
		}

		public int SelectedTable {

			get {
				return _selectedTable;
			}
			set {
				_selectedTable = value;
			}
		}

		public int SelectedSleeve {

			get {
				return _selectedSleeve;
			}
			set {
				_selectedSleeve = value;
			}
		}

		public Texture2D ProfilePicture {

			get {
				return _profilePicture;
			}
			set {
				_profilePicture = value;
			}
		}

	}
}
