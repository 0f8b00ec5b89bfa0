using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using Cangkulan.Controller;
using Cangkulan.Photon.Enums;
using ExitGames.Client.Photon;
using UnityEngine.StandIn;
using Hashtable = System.Collections.Hashtable;
using P = Cangkulan.Photon.Enums.ParameterCode;

namespace Tests
{
	/// <summary>
	/// Another player for the game server stand-in: logs in through the back-end stand-in's HTTP paths (a guest, or
	/// a Facebook account when facebookId is given), connects the game's own NetworkPeer, sends GetID and records
	/// every response and event. Its peer is serviced on every engine frame, so it keeps pace with the game's client.
	/// </summary>
	public sealed class SecondPlayer : IPhotonPeerListener, IDisposable
	{
		public const string Lobby = "Cangkulan_lobby";
		static readonly HttpClient Http = new HttpClient();

		public readonly NetworkPeer Peer;
		public readonly string SessionId;
		public readonly List<OperationResponse> Responses = new List<OperationResponse>();
		public readonly List<EventData> Events = new List<EventData>();
		public bool Connected;
		public int ActorNr;
		bool disposed;

		public SecondPlayer(string serverUrl, string facebookId = null, string name = null)
		{
			string regCode = Post(serverUrl, "/api/device_auth/register_device", "device_id", Guid.NewGuid().ToString("N"), "device_type", "1").GetProperty("reg_code").GetString();
			JsonElement login = facebookId == null
				? Post(serverUrl, "/api/device_auth_reg/guest_login", "reg_code", regCode, "session_key", "")
				: Post(serverUrl, "/api/device_auth_reg/login", "reg_code", regCode, "fb_token", "fb-" + facebookId, "name", name ?? "Player");
			SessionId = login.GetProperty("session_id").GetString();
			Peer = new NetworkPeer(this, ConnectionProtocol.Udp);
			Peer.Connect("127.0.0.1:5055", "Cangkulan");
			Engine.NextFrame(Pump);
			Send(OperationCode.GetID, P.SessionID, SessionId);
		}

		static JsonElement Post(string serverUrl, string path, params string[] fields)
		{
			var form = new List<KeyValuePair<string, string>>();
			for (int i = 0; i < fields.Length; i += 2)
				form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
			using (var response = Http.Send(new HttpRequestMessage(HttpMethod.Post, serverUrl + path) { Content = new FormUrlEncodedContent(form) }))
				return JsonDocument.Parse(response.Content.ReadAsStream()).RootElement.Clone();
		}

		void Pump()
		{
			if (disposed)
				return;
			Peer.Service();
			Engine.NextFrame(Pump);
		}

		/// <summary>Sends a request: key, value pairs (keys: ParameterCode or byte).</summary>
		public void Send(byte code, params object[] pairs)
		{
			var parameters = new Dictionary<byte, object>();
			for (int i = 0; i < pairs.Length; i += 2)
				parameters[Convert.ToByte(pairs[i])] = pairs[i + 1];
			Peer.OpCustom(code, parameters, true);
		}

		public void Send(OperationCode code, params object[] pairs) { Send((byte)code, pairs); }

		public void JoinLobby()
		{
			Send(OperationCode.JoinLobby, P.LobbyName, Lobby, P.ActorProperties, new Hashtable());
		}

		/// <summary>Joins (or, with a GameName among the room properties, creates) the room id.</summary>
		public void Join(string roomId, Hashtable gameProperties = null, int seat = -1)
		{
			Peer.OpJoin(Lobby, roomId, gameProperties ?? new Hashtable(), new Hashtable { { (byte)P.SeatIndex, seat } }, true);
		}

		public void Create(string roomId, string name, int bet = 50, string password = "")
		{
			Join(roomId, new Hashtable { { (byte)P.GameName, name }, { (byte)P.Bet, bet }, { (byte)P.Password, password }, { (byte)P.MaxPlayer, 3 } });
		}

		public void Leave() { Peer.OpLeave(); }
		public void Ready(bool ready) { Send(OperationCode.Ready, P.IsReady, ready); }
		public void Chat(string message) { Send(OperationCode.Chat, P.Messages, message); }

		/// <summary>The last response with that code (null if none yet).</summary>
		public OperationResponse Last(byte code) { return Responses.LastOrDefault(r => r.OperationCode == code); }
		public OperationResponse Last(OperationCode code) { return Last((byte)code); }
		public OperationResponse Last(NetworkPeer.OperationCodeResponse code) { return Last((byte)code); }
		public EventData LastEvent(EventCode code) { return Events.LastOrDefault(e => e.Code == (byte)code); }

		/// <summary>Runs frames until a response with that code arrives after the ones counted so far.</summary>
		public OperationResponse Await(byte code, float seconds = 10)
		{
			int seen = Responses.Count(r => r.OperationCode == code);
			Engine.RunUntil(() => Responses.Count(r => r.OperationCode == code) > seen, seconds);
			return Responses.Count(r => r.OperationCode == code) > seen ? Last(code) : null;
		}

		public OperationResponse Await(OperationCode code, float seconds = 10) { return Await((byte)code, seconds); }

		public void DebugReturn(DebugLevel level, string message) { }

		public void OnOperationResponse(OperationResponse response)
		{
			Responses.Add(response);
			if (response.OperationCode == (byte)OperationCode.JoinGame && response.ReturnCode == 0 && response.Parameters.ContainsKey((byte)P.Actornr))
				ActorNr = (int)response.Parameters[(byte)P.Actornr];
		}

		public void OnStatusChanged(StatusCode statusCode) { Connected = statusCode == StatusCode.Connect; }
		public void OnEvent(EventData eventData) { Events.Add(eventData); }

		public void Dispose()
		{
			if (disposed)
				return;
			disposed = true;
			Peer.Disconnect();
		}
	}
}
