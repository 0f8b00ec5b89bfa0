/*
 * Shows an incoming invitation on a panel and wires its accept and decline buttons to
 * caller-supplied handlers for that one request. Each call rebinds both buttons, so only the
 * latest request's handlers run; CloseInvitation only hides the panel.
 */
using Cangkulan.Controller;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    public class InvitationManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _invitationPanel;
        [SerializeField]
        private Text _invitationMessage;
        [SerializeField]
        private Button _acceptButton;
        [SerializeField]
        private Button _declineButton;

        public void ShowInvitation(InvitationRequest request,
                                   InvitationHandler acceptAction,
                                   InvitationHandler declineAction)
        {
            _invitationMessage.text = request.InviteBy;
            // Clearing first keeps handlers from an earlier invitation from firing alongside the
            // new one when the panel is reused.
            _acceptButton.onClick.RemoveAllListeners();
            _acceptButton.onClick.AddListener(() => {
                acceptAction(request);
            });
            _declineButton.onClick.RemoveAllListeners();
            _declineButton.onClick.AddListener(() => {
                declineAction(request);
            });
            _invitationPanel.SetActive(true);
        }

        public void CloseInvitation()
        {
            _invitationPanel.SetActive(false);
        }
    }
}
