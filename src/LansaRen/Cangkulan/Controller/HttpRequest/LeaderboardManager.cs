using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using LansaRen.Cangkulan.Model;
using LansaRen.PHPServerConn.HttpRequest.Event;
using LansaRen.PHPServerConn.Data;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.Controller.Menu;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.Cangkulan.Controller.HttpRequest
{
	/// <summary>
	/// Loads the single current period, then the global board, then the friends board for Facebook
	/// logins, and shows the window once the data is in.
	/// </summary>
	public class LeaderboardManager : MonoBehaviour 
	{
		private PeriodListRequest _periodRequest;
		private PeriodListRequest _periodFBRequest;

		private LeaderboardRequest _leaderboardRequest;
		private LeaderboardFBRequest _leaderboardFBRequest;

		private PeriodData _periodData;

		private bool _hasPeriodGlobalPeriodCalled;

		private List<int> _loadedProfilPictureGlobal;
		private List<int> _loadedProfilPcitureFacebook;

		[SerializeField]private LeaderboardTab[] _leaderboardTab;

		private int _tabLength;
		private int _activeTab;

		private void Start()
		{
			_tabLength = _leaderboardTab.Length;

			foreach (LeaderboardTab item in _leaderboardTab)
			{
				item.InitTab ();
			}

			_periodRequest = new PeriodListRequest ();
			_periodRequest.OnPeriodListRequestComplete = OnPeriodListRequestComplete;
			_periodRequest.OnRequestErrorEvent = OnFailedRequest;

			_leaderboardRequest = new LeaderboardRequest ();
			_leaderboardRequest.OnLeaderBoardRequestComplete = OnLeaderBoardRequestComplete;
			_leaderboardRequest.OnRequestErrorEvent = OnFailedRequest;

			_leaderboardFBRequest = new LeaderboardFBRequest ();
			_leaderboardFBRequest.OnLeaderBoardFBRequestComplete = OnLeaderBoardRequestFBComplete;
			_leaderboardFBRequest.OnRequestErrorEvent = OnFailedRequest;
		}

		/// <summary>
		/// Clearing the loaded page indexes forces pictures to load again for the new list data.
		/// </summary>
		public void OpenLeaderboardWindow()
		{
			foreach (LeaderboardTab item in _leaderboardTab)
			{
				item.LoadedIndexProfilPicture.Clear ();
			}
				
			Debug.Log ("send period request");

			LoadingNotificationManager.Instance.ShowNotification ("Menunggu respon server...");
			_hasPeriodGlobalPeriodCalled = false;
			_periodRequest.SendRequest();
		}

		public void OpenLeaderboardTab(int index)
		{
			_activeTab = index;

			for (int i = 0; i < _tabLength; i++)
			{
				_leaderboardTab [i].SetActiveTab (i == index);
			}

			LeaderboardTab selectedTab = _leaderboardTab [index];

			selectedTab.ShowItem ();
		}

		public void CheckCurrentIndexOfItemShowed()
		{
			Debug.LogFormat ("current index : {0}", _leaderboardTab [_activeTab].LeaderboardViewManager.ListViewGenerator.GetCurrentIndexOfItemShowed ());
			_leaderboardTab [_activeTab].LoadPictureCurrentPlayerShowed ();
		}

		private void OnPeriodListRequestComplete(LeaderboardPeriodActionResult result)
		{
			Debug.Log ("on period list request complete");
			if (result != null) 
			{
				PeriodData[] listPeriod = result.List;
				int periodLength = listPeriod.Length;
				Debug.Log ("period length " + periodLength);

				// Exactly one period is expected; any other count stops the flow and shows no
				// leaderboard.
				if (periodLength == 1)
				{
					_periodData = listPeriod[0];

					Debug.Log ("send leaderboard request, period id : " + _periodData.Id);
					_leaderboardRequest.SendRequest (_periodData.Id);
				} 
				else 
				{
					LoadingNotificationManager.Instance.CloseNotification ();
					Debug.LogError ("periodLength more or less than 1");
				}
			}
			else
			{
				LoadingNotificationManager.Instance.CloseNotification ();
				Debug.LogError ("result null");
			}
		}

		private void OnLeaderBoardRequestComplete(LeaderboardActionResult result)
		{
			Debug.Log ("OnLeaderBoardRequestComplete");
			if (result != null) 
			{
				LeaderboardData[] listDataGlobal = result.List;
				int length;

				length = listDataGlobal.Length;
				// copy = 1 fills the array once. A larger value repeats the same entries, each
				// block offset by c * length.
				int copy = 1;

				// Tab 0 is the global board and tab 1 is the friends board; the inspector order
				// must match.
				LeaderboardTab globalTab = _leaderboardTab [0];
				globalTab.ListItem = new LeaderboardItem[length * copy];

				for (int c = 0; c < copy; c++) 
				{
					for (int i = 0; i < length; i++) 
					{
						LeaderboardData data = listDataGlobal [i];
						LeaderboardItem item = new LeaderboardItem ();

						item.Rank = data.Rank;
						item.Name = data.UserName;
						item.Wins = data.Win;
						item.Level = data.Level;
						item.Gems = data.Gem;
						item.FBID = data.FbId;

						globalTab.ListItem [i + c * length] = item;
						Debug.Log ("add " + item);
					}
				}

				Debug.Log ("open window, login fb : " + (MyData.Instance.LoginType == 1));

				// LoginType 1 means a Facebook login here. Only then is the friends board
				// requested, and the window opens from its callback instead.
				if(MyData.Instance.LoginType == 1)
				{
					Debug.Log ("send leaderboard fb, fbid : " + SPFacebook.Instance.userInfo.id + ", period id : " + _periodData.Id);
					_leaderboardFBRequest.SendRequest (SPFacebook.Instance.userInfo.id, _periodData.Id);
				}
				else
				{
					LoadingNotificationManager.Instance.CloseNotification ();
					MainMenuNavigation.Instance.OpenLeaderboardWindow ();
					OpenLeaderboardTab (0);
				}
			} 
			else
			{
				LoadingNotificationManager.Instance.CloseNotification ();
				Debug.LogError ("result null");
			}
		}

		private void OnLeaderBoardRequestFBComplete(LeaderboardActionResult result)
		{
			Debug.Log ("OnLeaderBoardRequestFBComplete");

			LoadingNotificationManager.Instance.CloseNotification ();

			if (result != null) 
			{
				LeaderboardData[] listDataFacebook = result.List;
				int length = listDataFacebook.Length;

				LeaderboardTab facebookTab = _leaderboardTab [1];
				facebookTab.ListItem = new LeaderboardItem[length];

				for (int i = 0; i < length; i++) 
				{
					LeaderboardData data = listDataFacebook [i];
					LeaderboardItem item = new LeaderboardItem ();

					item.Rank = data.Rank;
					item.Name = data.UserName;
					item.Wins = data.Win;
					item.Level = data.Level;
					item.Gems = data.Gem;
					item.FBID = data.FbId;

					facebookTab.ListItem[i] = item;

					Debug.Log ("add " + item);
				}
				Debug.Log ("open window");
				MainMenuNavigation.Instance.OpenLeaderboardWindow ();
				OpenLeaderboardTab (0);
			}
			else
			{
				LoadingNotificationManager.Instance.CloseNotification ();
				Debug.LogError ("result null");
			}
		}
			
		private void OnFailedRequest(int errorCode)
		{
			LoadingNotificationManager.Instance.CloseNotification ();
			WarningNotificationManager.Instance.ShowNotification (errorCode+"");
		}
	}

	/// <summary>
	/// One inspector-configured leaderboard tab holding its items, button sprites and picture
	/// loader.
	/// </summary>
	[Serializable]
	public class LeaderboardTab
	{
		[SerializeField]private LeaderboardViewManager _leaderboardViewManager;
		[SerializeField]private UnityEngine.UI.Image _buttonImage;

		[SerializeField]private Sprite _buttonSpriteOn;
		[SerializeField]private Sprite _buttonSpriteOff;

		[SerializeField]private ScrollFacebookProfilePictureLoader _scrollPictureLoader;

		private LeaderboardItem[] _listItem;

		private List<int> _loadedIndexProfilPicture;

		public List<int> LoadedIndexProfilPicture
		{
			get{ return _loadedIndexProfilPicture; }
		}

		public LeaderboardViewManager LeaderboardViewManager
		{
			get{ return _leaderboardViewManager; }
		}

		public LeaderboardItem[] ListItem
		{
			get
			{
				return _listItem;
			}
			set
			{
				_listItem = value;
			}
		}

		/// <summary>
		/// Must run before ShowItem or LoadPictureCurrentPlayerShowed, because the loaded-index
		/// list is created here.
		/// </summary>
		public void InitTab()
		{
			_loadedIndexProfilPicture = new List<int> ();

			_scrollPictureLoader.OnProfilePicturesLoaded += OnProfilePicturesLoaded;
		}

		/// <summary>
		/// Assigns the picture to the first item with a matching Facebook id. Duplicate ids after
		/// the first never receive it.
		/// </summary>
		private void OnProfilePicturesLoaded(FacebookUserInfo info)
		{
			for (int i = 0; i < _listItem.Length; i++) 
			{
				LeaderboardItem item = _listItem [i];
				if (item.FBID == info.id) 
				{
					item.ProfilePicture = info.GetProfileImage(FacebookProfileImageSize.small);
					_leaderboardViewManager.UpdateProfilePictureAtIndex (i, item.ProfilePicture);
					break;
				}
			}
		}


		public void SetActiveTab(bool status)
		{
			if (status) 
			{
				_buttonImage.sprite = _buttonSpriteOn;
			} 
			else 
			{
				_buttonImage.sprite = _buttonSpriteOff;
			}

			_leaderboardViewManager.ListViewGenerator.ShowedPanel.gameObject.SetActive(status);
		}

		public void ShowItem()
		{
			if (_listItem != null) 
			{
				_leaderboardViewManager.ShowLeaderboard (_listItem);
				LoadPictureCurrentPlayerShowed ();
			} 
			else 
			{
				Debug.LogError ("list item null");
			}
		}

		/// <summary>
		/// Loads pictures for one page of the list. The page is recorded before the load, so each
		/// page loads only once per window opening.
		/// </summary>
		public void LoadPictureCurrentPlayerShowed()
		{
			int currentlyShowedIndex = _leaderboardViewManager.ListViewGenerator.GetCurrentIndexOfItemShowed();
			int indexPerPanel = _leaderboardViewManager.ListViewGenerator.GetAmountOfItemShowedInPanel ();

			if (!_loadedIndexProfilPicture.Contains (currentlyShowedIndex)) 
			{
				_loadedIndexProfilPicture.Add (currentlyShowedIndex);

				Debug.LogFormat ("index : {0} not loaded, go load it ",currentlyShowedIndex);

				List<string> listId = new List<string> ();

				// For example, page 2 with 5 items per panel covers indexes 10 to 14.
				int startIndex = currentlyShowedIndex * indexPerPanel;
				int stopIndex = startIndex + indexPerPanel;

				for (int i = startIndex; i < stopIndex; i++) 
				{
					// The last page may be partly filled; an out-of-range index ends the loop, and
					// the ids already collected are still loaded.
					try
					{
						// Items that already have a picture, or that have no Facebook id, are
						// skipped.
						if (_listItem [i].ProfilePicture == null && !string.IsNullOrEmpty (_listItem [i].FBID)) 
						{
							Debug.LogFormat ("add fb id : {0}", _listItem [i].FBID);
							listId.Add (_listItem [i].FBID);
						}
					}
					catch(IndexOutOfRangeException)
					{
						Debug.LogError ("IndexOutOfRangeException");
						break;
					}
				}
				Debug.LogFormat ("load item from index : {0} to index : {1}, total item will load {2}", startIndex, stopIndex, listId.Count);
				_scrollPictureLoader.LoadProfilePicture (listId.ToArray ());
			}
		}
	}
}
