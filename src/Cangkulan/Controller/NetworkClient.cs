/*
 * Bridges the Photon client peer to Unity code. The peer calls these IPhotonPeerListener methods,
 * and each one forwards its argument to the matching UnityAction if that action is set, or drops
 * it otherwise. DebugReturn maps the library's debug levels onto Unity's log calls.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.Events;

namespace Cangkulan.Controller
{
	public class NetworkClient : IPhotonPeerListener
	{
		public UnityAction<OperationResponse> OnResponse;
		public UnityAction<StatusCode> OnStatus;
		public UnityAction<EventData> OnEventRecevied;

		public void DebugReturn (DebugLevel level, string message)
		{
			// Levels not listed here, such as OFF or ALL, fall to the default branch and log as
			// plain messages.
			switch (level) {
			default:
				Debug.Log (message); 
				break;
			case DebugLevel.ERROR:			// 1
				Debug.LogError (message); 
				break;
			case DebugLevel.INFO:			// 3
				Debug.Log (message); 
				break;
			case DebugLevel.WARNING:		// 2
				Debug.LogWarning (message); 
				break;
			}
		}

		public void OnOperationResponse (OperationResponse operationResponse)
		{
			if (OnResponse != null)
				OnResponse(operationResponse);
		}

		public void OnStatusChanged (StatusCode statusCode)
		{
			if (OnStatus != null)
				OnStatus (statusCode);
		}

		public void OnEvent (EventData eventData)
		{
			if (OnEventRecevied != null)
				OnEventRecevied (eventData);
		}
	}
}
