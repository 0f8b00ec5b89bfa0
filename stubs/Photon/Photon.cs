// Stands in for the Photon client library (ExitGames.Client.Photon): a peer that reaches an in-process loopback server.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;

namespace ExitGames.Client.Photon
{
	public interface IPhotonPeerListener
	{
		void DebugReturn(DebugLevel level, string message);
		void OnOperationResponse(OperationResponse operationResponse);
		void OnStatusChanged(StatusCode statusCode);
		void OnEvent(EventData eventData);
	}

	public interface ILoopbackServer { ILoopbackConnection Accept(ILoopbackClient client); }
	public interface ILoopbackConnection { void OnRequest(OperationRequest request); void OnDisconnect(); }
	public interface ILoopbackClient
	{
		void SendResponse(OperationResponse response);
		void SendEvent(EventData eventData);
		void SendStatus(StatusCode statusCode);
	}

	public class OperationRequest { public byte OperationCode; public Dictionary<byte, object> Parameters; }

	public class OperationResponse
	{
		public byte OperationCode;
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters;
	}

	public class EventData { public byte Code; public Dictionary<byte, object> Parameters; }

	public enum StatusCode { ExceptionOnConnect = 1023, Connect = 1024, Disconnect = 1025 }

	public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

	public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }

	public class PhotonPeer : ILoopbackClient
	{
		public static ILoopbackServer LoopbackServer;

		private readonly IPhotonPeerListener _listener;
		private readonly ConcurrentQueue<Action> _incoming = new ConcurrentQueue<Action>();
		private volatile ILoopbackConnection _connection;

		/// <summary>
		/// The protocol type is ignored in this stub, which has no transport of its own; the
		/// library's peer uses it to choose between UDP and TCP.
		/// </summary>
		public PhotonPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
		{
			_listener = listener;
		}

		/// <summary>
		/// Only a loopback address, with a LoopbackServer set, connects here, and applicationName
		/// is ignored; the library's peer connects over the network to the given server address and
		/// application.
		/// </summary>
		public virtual bool Connect(string serverAddress, string applicationName)
		{
			if (_connection != null)
				return false;
			ILoopbackServer server = LoopbackServer;
			ILoopbackConnection connection = server != null && IsLoopback(serverAddress) ? server.Accept(this) : null;
			if (connection == null)
			{
				_incoming.Enqueue(() => _listener.OnStatusChanged(StatusCode.ExceptionOnConnect));
				_incoming.Enqueue(() => _listener.OnStatusChanged(StatusCode.Disconnect));
				return false;
			}
			_connection = connection;
			((ILoopbackClient)this).SendStatus(StatusCode.Connect);
			return true;
		}

		public virtual void Disconnect()
		{
			ILoopbackConnection connection = _connection;
			if (connection == null)
				return;
			_connection = null;
			connection.OnDisconnect();
			_incoming.Enqueue(() => _listener.OnStatusChanged(StatusCode.Disconnect));
		}

		// Hands what arrived before this call to the listener, on the caller's thread.
		public virtual void Service()
		{
			for (int n = _incoming.Count; n > 0 && _incoming.TryDequeue(out Action dispatch); n--)
				dispatch();
		}

		/// <summary>
		/// The request reaches the server at once, and sendReliable, channelId and encrypt are
		/// ignored; the library's peer queues operations and sends them on Service or
		/// SendOutgoingCommands, using those settings.
		/// </summary>
		public virtual bool OpCustom(OperationRequest operationRequest, bool sendReliable, byte channelId, bool encrypt)
		{
			ILoopbackConnection connection = _connection;
			if (connection == null)
				return false;
			connection.OnRequest(new OperationRequest
			{
				OperationCode = operationRequest.OperationCode,
				Parameters = operationRequest.Parameters == null ? new Dictionary<byte, object>() : new Dictionary<byte, object>(operationRequest.Parameters)
			});
			return true;
		}

		public virtual bool OpCustom(byte customOpCode, Dictionary<byte, object> customOpParameters, bool sendReliable, byte channelId = 0)
		{
			return OpCustom(new OperationRequest { OperationCode = customOpCode, Parameters = customOpParameters }, sendReliable, channelId, false);
		}

		void ILoopbackClient.SendResponse(OperationResponse response)
		{
			_incoming.Enqueue(() => _listener.OnOperationResponse(response));
		}

		void ILoopbackClient.SendEvent(EventData eventData)
		{
			_incoming.Enqueue(() => _listener.OnEvent(eventData));
		}

		void ILoopbackClient.SendStatus(StatusCode statusCode)
		{
			// The server dropping the peer; ignored once the peer is already disconnected.
			if (statusCode == StatusCode.Disconnect)
			{
				if (_connection == null)
					return;
				_connection = null;
			}
			_incoming.Enqueue(() => _listener.OnStatusChanged(statusCode));
		}

		// "host:port", "[v6]:port" or a bare host; only 127.x.x.x, localhost and ::1 count.
		private static bool IsLoopback(string serverAddress)
		{
			if (string.IsNullOrEmpty(serverAddress))
				return false;
			string host = serverAddress;
			if (host.StartsWith("["))
				host = host.Substring(1, Math.Max(0, host.IndexOf(']') - 1));
			else if (host.IndexOf(':') == host.LastIndexOf(':') && host.IndexOf(':') >= 0)
				host = host.Substring(0, host.IndexOf(':'));
			if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase))
				return true;
			return IPAddress.TryParse(host, out IPAddress address) && IPAddress.IsLoopback(address);
		}
	}

	// Lite operations with the codes and keys of Lite.Operations (ParameterKey): Join 255, Leave 254,
	// SetProperties 252, GetProperties 251. Property types for GetProperties: 1 game, 2 actor.
	public class LitePeer : PhotonPeer
	{
		protected const byte OpJoinCode = 255, OpLeaveCode = 254, OpSetPropertiesCode = 252, OpGetPropertiesCode = 251;
		protected const byte KeyGameId = 255, KeyActors = 252, KeyProperties = 251, KeyBroadcast = 250, KeyActorProperties = 249, KeyGameProperties = 248;

		public LitePeer(IPhotonPeerListener listener, ConnectionProtocol protocolType) : base(listener, protocolType) { }

		public virtual bool OpLeave()
		{
			return OpCustom(OpLeaveCode, new Dictionary<byte, object>(), true);
		}

		public virtual bool OpSetPropertiesOfGame(Hashtable properties, bool broadcast, byte channelId)
		{
			var parameters = new Dictionary<byte, object> { { KeyProperties, properties } };
			if (broadcast)
				parameters[KeyBroadcast] = true;
			return OpCustom(OpSetPropertiesCode, parameters, true, channelId);
		}

		public virtual bool OpGetPropertiesOfGame(byte[] properties, byte channelId)
		{
			var parameters = new Dictionary<byte, object> { { KeyProperties, (byte)1 } };
			if (properties != null)
				parameters[KeyGameProperties] = properties;
			return OpCustom(OpGetPropertiesCode, parameters, true, channelId);
		}

		public virtual bool OpGetPropertiesOfActor(int[] actorNrList, byte[] properties, byte channelId)
		{
			var parameters = new Dictionary<byte, object> { { KeyProperties, (byte)2 } };
			if (actorNrList != null)
				parameters[KeyActors] = actorNrList;
			if (properties != null)
				parameters[KeyActorProperties] = properties;
			return OpCustom(OpGetPropertiesCode, parameters, true, channelId);
		}
	}
}
