using System.Collections.Generic;
using ExitGames.Client.Photon;
using LiteLobby.Operations;
using Hashtable = System.Collections.Hashtable;

namespace Cangkulan.Controller
{
	/// <summary>
	/// Peer of the game server: a LitePeer whose OpJoin also names the lobby the room is listed in.
	/// </summary>
	public class NetworkPeer : LitePeer
	{
		/// <summary>
		/// Codes of the server's replies and pushes besides those of OperationCode. GetPlayerProperties
		/// is the Lite GetProperties code; Ready and StartGame answer the requests of the same name.
		/// </summary>
		public enum OperationCodeResponse : byte
		{
			Ready = (byte)Cangkulan.Photon.Enums.OperationCode.Ready,
			StartGame = (byte)Cangkulan.Photon.Enums.OperationCode.StartGame,
			PreLoadedCard = 101,
			OpenCard = 102,
			GetActorProperties = 103,
			CanStartgame = 104,
			TurnActor = 105,
			OtherPlayerCard = 106,
			DeckCardCountResult = 107,
			GameHasFinish = 108,
			GetPlayerProperties = OpGetPropertiesCode
		}

		public NetworkPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : base(listener, protocolType)
		{
		}

		public bool OpJoin(string lobbyName, string gameName, Hashtable gameProperties, Hashtable actorProperties, bool broadcastActorProperties)
		{
			return OpCustom(OpJoinCode, new Dictionary<byte, object>()
			{
				{ KeyGameId, gameName },
				{ (byte)LobbyParameterKeys.LobbyId, lobbyName },
				{ KeyGameProperties, gameProperties },
				{ KeyActorProperties, actorProperties },
				{ KeyBroadcast, broadcastActorProperties },
			}, true);
		}
	}
}
