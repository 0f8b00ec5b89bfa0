/*
 * Keeps one recycling queue per RoomViewType, so room list entries of each kind can be reused.
 * AddPoll strips a view's join handlers, parks it under PoolLocation and queues it by type.
 * InstansiateCard returns a queued view of that type, or a fresh clone of the matching prefab.
 */
namespace LansaRen.Cangkulan.View.Multiplayer
{
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class RoomViewFactory : MonoBehaviour
    {
        public GameObject[] RoomViewPrefab;
        public Transform PoolLocation;

        /// <summary>
        /// Fixed at two queues, so each RoomViewType cast to int must be 0 or 1, and RoomViewPrefab
        /// uses the same index for the matching prefab.
        /// </summary>
        private Queue<GameObject>[] _roomViewPool = new Queue<GameObject>[2];

        /// <summary>
        /// Calling this again replaces each queue with an empty one, so views queued earlier are no
        /// longer handed out.
        /// </summary>
        public void InitPool()
        {
            for (int i = 0; i < _roomViewPool.Length; i++)
            {
                _roomViewPool[i] = new Queue<GameObject>();
            }
        }

        private void Awake()
        {
            this.InitPool();
        }

        public void AddPoll(RoomViewType type, GameObject roomView)
        {
            RoomViewer roomViewer = roomView.GetComponent<RoomViewer>();
            // Removing the old listeners keeps a reused entry from still triggering the handler of
            // the room it showed before.
            roomViewer.Join.onClick.RemoveAllListeners();

            roomView.transform.SetParent(PoolLocation, false);
            RectTransform rect = roomView.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            this._roomViewPool[(int)type].Enqueue(roomView);
        }

        private GameObject GetRoomViewFromPool(RoomViewType type)
        {
            if (this._roomViewPool[(int)type].Count == 0)
            {
                return Instantiate(RoomViewPrefab[(int)type]);
            }
            else
            {
                GameObject prefab = this._roomViewPool[(int)type].Dequeue();
                return prefab;
            }
        }

        public GameObject InstansiateCard(RoomViewType type)
        {

            GameObject card = GetRoomViewFromPool(type);
            return card;
        }
    }
}
