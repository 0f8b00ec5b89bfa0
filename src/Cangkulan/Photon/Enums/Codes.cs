namespace Cangkulan.Photon.Enums
{
	/// <summary>
	/// Operation codes of requests and of the server's replies and pushes. Join and Leave keep the
	/// Lite codes (255, 254); the answer to JoinLobby also carries JoinGame.
	/// </summary>
	public enum OperationCode : byte
	{
		GetID = 1,
		JoinLobby = 2,
		LeaveLobby = 3,
		MatchMaking = 4,
		Search = 5,
		Ready = 6,
		StartGame = 7,
		InGamePeer = 8,
		SendCard = 9,
		Cangkul = 10,
		Cancel = 11,
		Joker = 12,
		ExchangeCard = 13,
		ExchangeCardWithActorNumber = 14,
		CurrentRound = 15,
		Popup = 16,
		Chat = 17,
		Emot = 18,
		QuickChat = 19,
		CantSendEmote = 20,
		SetPlayerSeat = 21,
		KickPlayer = 22,
		BuyBooster = 23,
		UseBooster = 24,
		InvitingFacebookFriend = 25,
		AcceptInvitation = 26,
		DeclineInvitation = 27,
		GetOnlineFBFriend = 28,
		RestartGame = 29,
		ChangeItem = 30,
		UpdateItem = 31,
		UpdateRoomSettings = 32,
		Botype = 33,
		LeaveGame = 254,
		JoinGame = 255
	}

	/// <summary>
	/// Keys of request and response parameters and of the Hashtables inside them. Room keys
	/// 247/255/254/68/67 are fixed by RoomProperties; 6 and 7 (name, Facebook id in a game result),
	/// 63 (hand size), 79 (first actor of an exchange) and 111 (room id of a search) are read as
	/// literals. The second names at the end are the ones ActorProperties reads the actor table with.
	/// </summary>
	public enum ParameterCode : byte
	{
		ActorName = 6,
		FBID = 7,
		Actors = 10,
		Botype = 11,
		CardIndex = 12,
		CardList = 13,
		CardNumber = 14,
		CardSleeveID = 15,
		CardType = 16,
		EffectBooster = 17,
		EffectCardNumber = 18,
		ErrorCode = 19,
		Exp = 20,
		From = 21,
		FromJoker = 22,
		Gem = 23,
		GetExp = 24,
		GetFacebookFriend = 25,
		GetGem = 26,
		GetGemBonus = 27,
		InviteBy = 28,
		InviteUserID = 29,
		IsRandomStart = 30,
		IsReady = 31,
		IsRequest = 32,
		IsUsingBooster = 33,
		ItemID = 34,
		ItemType = 35,
		Level = 36,
		LevelRequirement = 37,
		LoseCount = 38,
		LoseGem = 39,
		LoseGemPenalty = 40,
		Messages = 41,
		Name = 42,
		OpenCard = 43,
		OpenCardList = 44,
		OriginCardJoker = 45,
		OriginCardType = 46,
		PopupMessage = 47,
		PopupType = 48,
		Result = 49,
		Room = 50,
		Round = 51,
		SeatIndex = 52,
		SessionID = 53,
		TableBackgroundID = 54,
		TargetActorNumber = 55,
		TeamWinStrike = 56,
		UserID = 57,
		WinCount = 58,
		WinnerActor = 59,
		DeckCount = 63,
		Password = 67,
		Bet = 68,
		Actornr = 79,
		RoomNumber = 111,
		LobbyName = 242,
		RoomList = 245,
		GameName = 247,
		GameProperties = 248,
		ActorProperties = 249,
		Properties = 251,
		ActornrList = 252,
		IsOpen = 254,
		MaxPlayer = 255,

		UserName = ActorName,
		Gems = Gem,
		Win = WinCount,
		Lose = LoseCount,
		Seat = SeatIndex,
		UseBooster = IsUsingBooster
	}

	/// <summary>
	/// Lite and LiteLobby event codes.
	/// </summary>
	public enum EventCode : byte
	{
		RoomUpdateList = 251,
		RoomList = 252,
		PropertiesChanged = 253,
		Leave = 254,
		Join = 255
	}

	/// <summary>
	/// Positions in a room's string[] of the room list, and byte keys of a search result's room
	/// Hashtable.
	/// </summary>
	public enum RoomValue
	{
		GameName,
		PlayerCount,
		Password,
		Bet,
		MaxPlayer,
		isPlaying,
		BotType
	}
}
