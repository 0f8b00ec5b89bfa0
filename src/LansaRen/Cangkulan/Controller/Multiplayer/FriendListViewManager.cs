/*
 * Builds the friend rows from pooled viewers and wires each invite button. ShowFriendList returns
 * the old rows through AddPoll, then takes a fresh viewer per friend and fills it through
 * UpdateViewAtIndex. The seat index is shared state: every button reads _seatIndex when clicked,
 * so the latest value set by either method applies to all rows.
 */
using System.Collections.Generic;
using LansaRen.Cangkulan.Model;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Facebook friend list; an online friend's invite button passes the friend and the seat to
    /// InviteFriendAction. Rows are kept in the order of the list shown, so an index names a row.
    /// </summary>
    public class FriendListViewManager : MonoBehaviour
    {
        [SerializeField]
        private OneQueueViewFactory _factory;
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator;

        public SendInviteFriendHandler InviteFriendAction;

        private List<FriendListViewer> _listFriend = new List<FriendListViewer>();
        private int _seatIndex;

        public void ShowFriendList(FriendList[] friends, int seatIndex)
        {
            // Set first, because the two-argument UpdateViewAtIndex in the loop below passes this
            // value on.
            _seatIndex = seatIndex;
            foreach (FriendListViewer viewer in _listFriend)
            {
                // Listeners are dropped before pooling so a reused viewer does not keep a previous
                // friend's invite.
                viewer.InviteButton.onClick.RemoveAllListeners();
                _factory.AddPoll(viewer.gameObject);
            }
            _listFriend.Clear();
            _listViewGenerator.ClearList();

            int total = friends.Length;
            for (int i = 0; i < total; i++)
            {
                FriendListViewer viewer = _factory.InstansiateItem().GetComponent<FriendListViewer>();
                // Added before UpdateViewAtIndex, which range-checks against _listFriend and would
                // reject index i otherwise.
                _listFriend.Add(viewer);
                UpdateViewAtIndex(i, friends[i]);
                _listViewGenerator.GenerateList(i, viewer.gameObject, i == total - 1);
            }
        }

        public void UpdateViewAtIndex(int index, FriendList friend)
        {
            UpdateViewAtIndex(index, friend, _seatIndex);
        }

        public void UpdateViewAtIndex(int index, FriendList friend, int seatIndex)
        {
            if (index < 0 || index >= _listFriend.Count)
            {
                Debug.LogErrorFormat("UpdateViewAtIndex fail at index : {0}, cause out of range", index);
                return;
            }
            // This changes the seat for every row, not only this one.
            _seatIndex = seatIndex;
            FriendListViewer viewer = _listFriend[index];
            viewer.Name.text = friend.Name;
            // With no picture, the viewer keeps whatever texture it already had.
            if (friend.ProfilePicture != null)
            {
                viewer.ProfilPicture.texture = friend.ProfilePicture;
            }
            viewer.Online.SetActive(friend.IsOnline);
            viewer.Offline.SetActive(!friend.IsOnline);
            viewer.InviteButton.interactable = friend.IsOnline;

            // Copied to a local so the closure keeps this friend's id.
            string fbId = friend.FbId;
            // Cleared so that updating the same row again leaves one invite listener, not several.
            viewer.InviteButton.onClick.RemoveAllListeners();
            viewer.InviteButton.onClick.AddListener(() =>
            {
                InviteFriendAction(fbId, _seatIndex);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
