using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cangkulan.Controller;
using Cangkulan.Photon.Enums;
using LansaRen.Cangkulan.Controller.Multiplayer;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View;
using LansaRen.Cangkulan.View.Multiplayer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using P = Cangkulan.Photon.Enums.ParameterCode;

namespace Tests
{
	/// <summary>The online lobby and rooms, with other players driven through SecondPlayer.</summary>
	public class RoomTests : TestGame
	{
		/// <summary>
		/// Fills only through Other, so a SecondPlayer constructed any other way is never
		/// disconnected by Dispose.
		/// </summary>
		readonly List<SecondPlayer> others = new List<SecondPlayer>();

		/// <summary>
		/// Looked up through Engine.Find on every access rather than cached, so each read reaches
		/// whichever instance exists at that moment.
		/// </summary>
		MenuController Menu { get { return Engine.Find<MenuController>(); } }
		NetworkController.NetworkState State { get { return Engine.Find<NetworkController>().State; } }

		/// <summary>
		/// Walks from the runtime type up through its base types, because GetField on a derived
		/// type does not return private fields declared in a base class. Throws
		/// MissingFieldException when no type in the chain declares the name. The cast to T throws
		/// if the field holds another type.
		/// </summary>
		static T Field<T>(object target, string name)
		{
			for (System.Type t = target.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
					return (T)field.GetValue(target);
			}
			throw new System.MissingFieldException(name);
		}

		/// <summary>
		/// A null facebookId makes SecondPlayer log in as a guest. Asserts that the GetID response
		/// arrives; Await returns null once its ten-second default runs out.
		/// </summary>
		SecondPlayer Other(string facebookId = null, string name = null)
		{
			var other = new SecondPlayer(Game.ServerUrl, facebookId, name);
			others.Add(other);
			Assert.NotNull(other.Await(OperationCode.GetID));
			return other;
		}

		void EnterLobby()
		{
			Do("call MenuController.JoinLobby");
			// RunUntil returns whether the condition was met, so a lobby that is never reached
			// fails here instead of in a later step.
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
			Do("run 1");
		}

		void CreateOwnRoom()
		{
			Do("call MenuController.CreateRoom");
			Assert.True(RunUntil(() => Menu.IsInGameRoom));
			Do("run 1");
		}

		/// <summary>
		/// Returns the outcome rather than asserting, so callers decide. The room and a non-null
		/// ListPlayer are checked before Length, which keeps the lambda from throwing before the
		/// player list exists. The count must match exactly, so three players do not satisfy
		/// Players(2).
		/// </summary>
		bool Players(int count)
		{
			bool done = RunUntil(() => Menu.IsInGameRoom && Menu.ListPlayer != null && Menu.ListPlayer.Length == count, 10);
			Do("run 1");
			return done;
		}

		string[] ShownRooms()
		{
			return Field<List<GameObject>>(Engine.Find<RoomViewManager>(), "_listRoom")
				.Select(r => r.GetComponent<RoomViewer>().RoomName.text).OrderBy(n => n).ToArray();
		}

		/// <summary>
		/// KickButton, ReadyStatus, PlayerChatView and SitHereButton are indexed by view slot, not
		/// by seat, so tests pass seats through GetViewIndexBaseDataIndex before indexing them.
		/// </summary>
		int View(int seat) { return Menu.GetViewIndexBaseDataIndex(seat); }

		public override void Dispose()
		{
			// Disconnects the other players first, and SecondPlayer.Dispose also stops its
			// per-frame servicing, so nothing keeps pumping peers after the base class has torn
			// down.
			foreach (var other in others)
				other.Dispose();
			base.Dispose();
		}

		[Fact]
		public void LobbyListsRoomsFiltersByBetAndRefreshes()
		{
			StartAsGuest();
			Other().Create("a", "Alpha", 50);
			Other().Create("b", "Beta", 100);
			Do("run 1");
			EnterLobby();
			// Alpha has a bet of 50 and Beta 100; with no filter set both are listed.
			Assert.Equal(new[] { "Alpha", "Beta" }, ShownRooms());
			Do("call MenuController.SetFilterBet 100");
			Assert.Equal(new[] { "Beta" }, ShownRooms());
			Other().Create("c", "Gamma", 100);
			Do("run 1");
			// Gamma matches the filter but is not listed until RefreshRoom, so the list does not
			// track new rooms on its own.
			Assert.Equal(new[] { "Beta" }, ShownRooms());
			Do("call MenuController.RefreshRoom");
			Assert.Equal(new[] { "Beta", "Gamma" }, ShownRooms());
		}

		[Fact]
		public void CreatedRoomIsOwnedItsSettingsReachOthersAndTheOwnerKicks()
		{
			StartAsGuest();
			EnterLobby();
			CreateOwnRoom();
			// The creator of a room gets Start on this button, while someone who joins gets Ready.
			Assert.Equal("Start", Menu.TextOnReadyOrStartButton.text);
			var other = Other();
			// Room id "Guest" is the room the client has just created, which makes the client show
			// two players.
			other.Join("Guest");
			Assert.True(Players(2));
			Menu.RoomNameSelected.text = "Mine";
			Do("call MenuController.SetRoomName");
			Do("call MenuController.SetSelectBet 100");
			Menu.PasswordSelected.text = "pw";
			Do("call MenuController.SetPassword");
			Do("run 1");
			// Collects the property table of every PropertiesChanged event the other player
			// received. Each setting is then searched for across all of them, so it does not
			// matter whether the settings arrive in one event or several.
			var changed = other.Events.Where(e => e.Code == (byte)EventCode.PropertiesChanged).Select(e => (Hashtable)e.Parameters[(byte)P.Properties]).ToList();
			Assert.Contains(changed, p => (string)p[(byte)P.GameName] == "Mine");
			// The type is checked before unboxing, so a bet stored with another type fails the
			// match instead of throwing.
			Assert.Contains(changed, p => p[(byte)P.Bet] is int && (int)p[(byte)P.Bet] == 100);
			Assert.Contains(changed, p => (string)p[(byte)P.Password] == "pw");
			// The kick button sits under the second listed player's view slot and is visible to
			// the room owner.
			Button kick = Menu.KickButton[View(Menu.ListPlayer[1].SeatIndex)];
			Assert.True(kick.gameObject.activeSelf);
			kick.onClick.Invoke();
			Assert.NotNull(other.Await(OperationCode.KickPlayer));
			Assert.True(Players(1));
		}

		[Fact]
		public void OnlyTheOwnerKicksOrChangesTheRoom()
		{
			StartAsGuest();
			EnterLobby();
			CreateOwnRoom();
			var other = Other();
			other.Join("Guest");
			Assert.True(Players(2));
			// The non-owner tries to kick the owner, who is listed first, and sends a raw-coded
			// request carrying a new GameName.
			other.Send(OperationCode.KickPlayer, P.Actornr, Menu.ListPlayer[0].ActorNumber);
			other.Send(252, 251, new Hashtable { { (byte)P.GameName, "Taken" } });
			Do("run 1");
			Assert.NotNull(other.Last(OperationCode.CantSendEmote));
			// Neither request takes effect: both players stay, and the room keeps the owner's
			// default name.
			Assert.Equal(2, Menu.ListPlayer.Length);
			Assert.Equal("Guest's Room", Engine.Find<NetworkController>().CurrentRoomProperties.RoomName);
		}

		[Fact]
		public void CreatingARoomWithoutFiftyGemsOffersTheGemShop()
		{
			StartAsGuest();
			EnterLobby();
			// One gem short of the fifty needed for a room, so creation stops at the gem shop
			// panel and the client stays in the lobby.
			MyData.Instance.Gem = 49;
			Do("call MenuController.CreateRoom");
			Do("run 1");
			Assert.True(Field<GameObject>(Menu, "_gemNotEnoughPanel").activeSelf);
			Assert.Equal(NetworkController.NetworkState.OnLobby, State);
		}

		[Fact]
		public void JoinsListedRoomsAsksForPasswordsSearchesAndMatchMakes()
		{
			StartAsGuest();
			var open = Other();
			open.Create("open", "Open Room");
			var locked = Other();
			locked.Create("locked", "Locked Room", 50, "secret");
			EnterLobby();
			Do("call MenuController.JoinGame locked");
			// A room with a password opens the password popup instead of joining straight away.
			Assert.True(Menu.PasswordJoinPopup.activeSelf);
			Menu.PasswordFieldOnPasswordPopup.text = "wrong";
			Do("call MenuController.JoinGameWithPassword");
			Do("run 2");
			// After a wrong password the client is still in the lobby and not in a room.
			Assert.Equal(NetworkController.NetworkState.OnLobby, State);
			Assert.False(Menu.IsInGameRoom);
			Menu.PasswordFieldOnPasswordPopup.text = "secret";
			Do("call MenuController.JoinGameWithPassword");
			Assert.True(Players(2));
			Do("call MenuController.LeaveRoom");
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
			Do("call MenuController.JoinGame open");
			Assert.True(Players(2));
			// The room's creator is listed first, ahead of the client that joined.
			Assert.Equal(open.ActorNr, Menu.ListPlayer[0].ActorNumber);
			Do("call MenuController.LeaveRoom");
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
			Menu.FilterNameField.text = "Open";
			// Finishing the name filter with "Open" puts the client into the matching room with
			// its owner.
			Do("call MenuController.OnEditFilterNameDone");
			Assert.True(Players(2));
			Do("call MenuController.LeaveRoom");
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
			Do("call MenuController.StartMatchMaking");
			// Matchmaking also ends in a room with one other player.
			Assert.True(Players(2));
			Do("call MenuController.LeaveRoom");
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
		}

		[Fact]
		public void StopMatchMakingCancelsTheSearchAndTheNextStartFindsARoom()
		{
			StartAsGuest();
			EnterLobby();
			// Stopping right after starting must cancel the search, so that the client stays in
			// the lobby.
			Do("call MenuController.StartMatchMaking");
			Do("call MenuController.StopMatchMaking");
			Do("run 2");
			Assert.Equal(NetworkController.NetworkState.OnLobby, State);
			Assert.False(Menu.IsInGameRoom);
			Assert.Empty(ShownRooms());   // the room matchmaking made for the player is gone
			Do("call MenuController.StartMatchMaking");
			// A second start succeeds and leaves the client alone in a room.
			Assert.True(Players(1));
		}

		[Fact]
		public void SeatsReadyCancelStartAndProfilesInTheRoom()
		{
			StartAsGuest();
			var owner = Other("400004", "Owner");
			owner.Create("own", "Owned");
			EnterLobby();
			Do("call MenuController.JoinGame own");
			Assert.True(Players(2));
			// A client that joins another player's room gets Ready rather than Start.
			Assert.Equal("Ready", Menu.TextOnReadyOrStartButton.text);
			int mine = Menu.MySeatIndex;
			// The button for seat 3 is reached through its view slot; the seat change is confirmed
			// through MySeatIndex.
			Menu.SitHereButton[View(3)].onClick.Invoke();
			Assert.True(RunUntil(() => Menu.MySeatIndex == 3, 5));
			Menu.ReadyOrStartButton.onClick.Invoke();
			Assert.True(RunUntil(() => Menu.TextOnReadyOrStartButton.text == "Cancel", 5));
			Assert.True(Menu.ReadyStatus[0].activeSelf);
			// The owner learns through the OpenCard flag of its CanStartgame response whether the
			// game can start: true after Ready here and false after Cancel.
			var canStart = owner.Responses.Last(r => r.OperationCode == (byte)NetworkPeer.OperationCodeResponse.CanStartgame);
			Assert.True((bool)canStart.Parameters[(byte)P.OpenCard]);
			Menu.ReadyOrStartButton.onClick.Invoke();
			Assert.True(RunUntil(() => Menu.TextOnReadyOrStartButton.text == "Ready", 5));
			canStart = owner.Responses.Last(r => r.OperationCode == (byte)NetworkPeer.OperationCodeResponse.CanStartgame);
			Assert.False((bool)canStart.Parameters[(byte)P.OpenCard]);
			Do("call MenuController.OpenProfileInRoom 0");
			Do("run 1");
			// Opening the profile for seat 0 fills the profile viewer's private name text with the
			// owner's name.
			Assert.Equal("Owner", Field<Text>(Field<object>(Menu, "_otherProfileViewer"), "_name").text);
			owner.Send(OperationCode.ChangeItem, P.ItemType, (byte)1, P.ItemID, 2);   // the owner's table is the room's
			// SelectedBackground becomes 2, the item the owner chose.
			Assert.True(RunUntil(() => (int)LansaRen.Cangkulan.Controller.Multiplayer.GameManager.SelectedBackground == 2, 5));
			owner.Leave();   // the guest owns the room now: its own table, the default
			Assert.True(RunUntil(() => (int)LansaRen.Cangkulan.Controller.Multiplayer.GameManager.SelectedBackground == -1, 5));
		}

		[Fact]
		public void OwnersStartIsEnabledOnceEveryoneIsReady()
		{
			StartAsGuest();
			EnterLobby();
			CreateOwnRoom();
			var other = Other();
			other.Join("Guest");
			Assert.True(Players(2));
			Assert.False(Menu.ReadyOrStartButton.interactable);
			other.Ready(true);
			Assert.True(RunUntil(() => Menu.ReadyOrStartButton.interactable, 5));
			// The other player's ready mark appears in the view slot of its seat.
			Assert.True(Menu.ReadyStatus[View(Menu.ListPlayer[1].SeatIndex)].activeSelf);
		}

		[Fact]
		public void ChatEmoticonAndQuickChatReachTheOtherPlayers()
		{
			StartAsGuest();
			EnterLobby();
			CreateOwnRoom();
			var other = Other();
			other.Join("Guest");
			Assert.True(Players(2));
			Do("set ChatManager.MessageField halo");
			Do("call ChatManager.SendChat");
			// Sends the chat text "halo", emoticon 1 and the "Nice card!" quick chat; the other
			// player receives that quick chat as "2".
			Do("tap Emoticon(Clone) 1");
			TapText("Nice card!");
			Do("run 1");
			Assert.Equal("halo", other.Last(OperationCode.Chat).Parameters[(byte)P.Messages]);
			Assert.Equal("1", other.Last(OperationCode.Emot).Parameters[(byte)P.Messages]);
			Assert.Equal("2", other.Last(OperationCode.QuickChat).Parameters[(byte)P.Messages]);
			// The bubble for the other player's seat shows whatever that player sends.
			ChatViewer bubble = Menu.PlayerChatView[View(Menu.ListPlayer[1].SeatIndex)];
			other.Chat("hai");
			Assert.True(RunUntil(() => bubble.chatText.text == "hai", 2));
			other.Send(OperationCode.QuickChat, P.Messages, "0");
			// Quick chat "0" is shown as the text "Hello!", and emoticon "3" as the sprite named
			// Emoticon3.
			Assert.True(RunUntil(() => bubble.chatText.text == "Hello!", 2));
			other.Send(OperationCode.Emot, P.Messages, "3");
			Assert.True(RunUntil(() => bubble.chatImage.sprite != null && bubble.chatImage.sprite.name == "Emoticon3", 2));
		}

		[Fact]
		public void BoostersAreBoughtAgainstThePriceListAndSwitchedOnForTheNextGame()
		{
			StartAsGuest();
			StandInServers.User me = Game.Store.Users[0];
			lock (Game.Store.Lock) me.Gems = 14000;
			EnterLobby();
			CreateOwnRoom();
			var other = Other();
			other.Join("Guest");
			Assert.True(Players(2));
			Do("call MenuController.BuyBooster 2");
			// Booster argument 2 is charged at BoosterPrice[1] and sets BuyBoosterStatus[1], so
			// the client's gems become 14000 - BoosterPrice[1].
			Assert.True(RunUntil(() => MyData.Instance.Gem == 14000 - PriceManager.BoosterPrice[1], 2));
			Assert.True(MyData.Instance.BuyBoosterStatus[1]);
			Do("call MenuController.BuyBooster 1");
			Do("run 1");
			// A second purchase with argument 1 does not go through: its status stays off, and the
			// server-side gems still show only the first charge.
			Assert.False(MyData.Instance.BuyBoosterStatus[0]);
			Assert.Equal(14000 - PriceManager.BoosterPrice[1], me.Gems);
			Do("call MenuController.BuyBooster 2");
			// Calling BuyBooster 2 again switches the booster on; the use symbol appears and the
			// other player gets UseBooster with IsUsingBooster true.
			Assert.True(RunUntil(() => Field<GameObject[]>(Menu, "_useBoosterSymbol")[0].activeSelf, 2));
			Assert.True((bool)other.Last(OperationCode.UseBooster).Parameters[(byte)P.IsUsingBooster]);
		}

		void StartWithFacebook(params string[] friends)
		{
			SPFacebook.StandInFriends = friends.Select(id => new FacebookUserInfo(new Hashtable { { "id", id }, { "name", "Friend " + id } })).ToList();
			Start();
			Do("run 3");
			Do("call LoginManager.CloseFirstLoadinPanel");
			Do("call LoginManager.FacebookLogin");
			Do("run 3");
			Do("call LoginManager.SetNameDone Me");
			Do("call LoginManager.SetNameConfirmationDone");
			// Waits until the MainMenu scene is loaded.
			Assert.True(RunUntil(() => Application.loadedLevelName == "MainMenu"));
			Do("run 1");
		}

		[Fact]
		public void AFacebookFriendInvitedToASeatAcceptsOrDeclines()
		{
			StartWithFacebook("200002", "300003");
			EnterLobby();
			CreateOwnRoom();
			// Only friend 200002 has a connected client; 300003 stays offline.
			var friend = Other("200002", "Friend");
			Do("call MenuController.OpenFriendListWindowRoom 2");
			Assert.True(RunUntil(() => Field<GameObject>(Engine.Find<LansaRen.Cangkulan.Controller.Menu.MainMenuNavigation>(), "_friendListWindow").activeSelf, 5));
			var rows = Field<IList>(Engine.Find<FriendListViewManager>(), "_listFriend").Cast<FriendListViewer>().ToList();
			// Only the connected friend can be invited: the rows follow the order given to
			// StartWithFacebook, with the first invite button on and the second off.
			Assert.Equal(new[] { true, false }, rows.Select(r => r.InviteButton.interactable));
			Do("call MenuController.InviteFriend 200002 2");
			var invitation = friend.Await(OperationCode.InvitingFacebookFriend);
			Assert.Equal(2, invitation.Parameters[(byte)P.SeatIndex]);
			friend.Send(OperationCode.DeclineInvitation, P.InviteUserID, invitation.Parameters[(byte)P.InviteUserID]);
			Do("run 1");
			// After the decline the client is still alone in the room.
			Assert.Single(Menu.ListPlayer);
			Do("call MenuController.InviteFriend 200002 2");
			invitation = friend.Await(OperationCode.InvitingFacebookFriend);
			friend.Send(OperationCode.AcceptInvitation, P.InviteUserID, invitation.Parameters[(byte)P.InviteUserID]);
			Assert.True(Players(2));
			// The friend who accepted sits in seat 2, the seat it was invited to.
			Assert.Equal(2, Menu.ListPlayer.Single(a => a.ActorNumber == friend.ActorNr).SeatIndex);
		}

		[Fact]
		public void AnInvitationFromAFriendCanBeAcceptedFromTheLobby()
		{
			StartWithFacebook("200002");
			EnterLobby();
			var friend = Other("200002", "Friend");
			friend.Create("Friend", "Friend's Room");
			friend.Send(OperationCode.InvitingFacebookFriend, P.FBID, SPFacebook.StandInId, P.SeatIndex, 3);
			var invitations = Engine.Find<InvitationManager>();
			Assert.True(RunUntil(() => Field<Text>(invitations, "_invitationMessage").text == "Friend", 5));
			Field<Button>(invitations, "_acceptButton").onClick.Invoke();
			Assert.True(Players(2));
			// Accepting puts the client into seat 3, and the friend gets an AcceptInvitation
			// response.
			Assert.Equal(3, Menu.MySeatIndex);
			Assert.NotNull(friend.Last(OperationCode.AcceptInvitation));
		}

		[Fact]
		public void LeaveRoomReturnsToTheLobbyAndLeaveLobbyToTheMainMenu()
		{
			StartAsGuest();
			EnterLobby();
			CreateOwnRoom();
			Do("call MenuController.LeaveRoom");
			Assert.True(RunUntil(() => State == NetworkController.NetworkState.OnLobby));
			Do("run 1");
			var navigation = Engine.Find<LansaRen.Cangkulan.Controller.Menu.MainMenuNavigation>();
			// After leaving the room the multiplayer menu shows and the create-room menu is
			// hidden; after leaving the lobby, the main menu replaces the multiplayer menu.
			Assert.True(Field<GameObject>(navigation, "_multiPlayerMenu").activeSelf);
			Assert.False(Field<GameObject>(navigation, "_createRoomMenu").activeSelf);
			Do("call MenuController.LeaveLobby");
			Assert.True(Field<GameObject>(navigation, "_mainMenu").activeSelf);
			Assert.False(Field<GameObject>(navigation, "_multiPlayerMenu").activeSelf);
		}
	}
}
