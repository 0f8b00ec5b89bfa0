/*
 * Rebuilds the room list from a pooled factory on each ShowRoom call. Rooms are filtered by bet
 * first, then each shown room takes a dark or light row by its position among the shown rooms,
 * gets its texts and a join listener, and is placed by the generator. The row and its type are
 * stored in parallel lists so ClearListRoom can hand each row back with its type.
 */
using System.Collections.Generic;
using LansaRen.Cangkulan.Model.Multiplayer;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Lobby room list: one row per room whose bet matches the filter (0 shows every room), rows
    /// alternating dark and light. A row's join button passes its room id to JoinGameAction.
    /// </summary>
    public class RoomViewManager : MonoBehaviour
    {
        [SerializeField]
        private RoomViewFactory _factory;
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator;

        public JoinGameHandler JoinGameAction;

        private List<GameObject> _listRoom = new List<GameObject>();
        private List<RoomViewType> _listRoomType = new List<RoomViewType>();

        public void ShowRoom(GameRoom[] rooms, int bet)
        {
            ClearListRoom();

            List<GameRoom> shownRooms = new List<GameRoom>();
            foreach (GameRoom room in rooms)
            {
                // With bet 500, only rooms whose Gems is 500 stay; bet 0 keeps every room.
                if (bet == 0 || room.Gems == bet)
                {
                    shownRooms.Add(room);
                }
            }

            int totalRoom = shownRooms.Count;
            for (int i = 0; i < totalRoom; i++)
            {
                GameRoom room = shownRooms[i];
                // Counted over the filtered list: shown rows 0, 1, 2 become Dark, Light, Dark
                // whatever their place in rooms.
                RoomViewType type = i % 2 == 0 ? RoomViewType.Dark : RoomViewType.Light;
                GameObject roomObject = _factory.InstansiateCard(type);
                RoomViewer viewer = roomObject.GetComponent<RoomViewer>();
                viewer.RoomName.text = room.Name;
                // For example 3 players reads "3/" followed by GameRoom.Limit.
                viewer.LimitPlayer.text = room.CurrentPlayerAmount + "/" + GameRoom.Limit;
                viewer.Gem.text = NumberFormatManager.ToStringMoneyFormat(room.Gems);
                viewer.JoinText.text = room.IsPlaying ? "Playing" : "Join";
                // The status icon shows only for rooms with a password.
                viewer.Status.enabled = room.IsPassword;
                SetJoinListener(viewer, room.RoomId);

                _listRoom.Add(roomObject);
                // Kept at the same index as _listRoom; AddPoll needs the type to return the row.
                _listRoomType.Add(type);
                _listViewGenerator.GenerateList(i, roomObject, i == totalRoom - 1);
            }
            // With nothing shown, GenerateList never ran, so the generator is cleared here
            // instead.
            if (totalRoom == 0)
            {
                _listViewGenerator.ClearList();
            }
        }

        private void ClearListRoom()
        {
            for (int i = 0; i < _listRoom.Count; i++)
            {
                // Uses index i in both lists, so they must stay the same length.
                _factory.AddPoll(_listRoomType[i], _listRoom[i]);
            }
            _listRoom.Clear();
            _listRoomType.Clear();
        }

        private void SetJoinListener(RoomViewer viewer, string roomId)
        {
            viewer.Join.onClick.AddListener(() =>
            {
                JoinGameAction(roomId);
                SFXManager.Instance.PlaySound(SFX.TapButton);
            });
        }
    }
}
