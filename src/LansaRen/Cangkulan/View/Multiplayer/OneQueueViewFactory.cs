/*
 * Recycles view objects through one queue. AddPoll parks an object under the pool transform and
 * queues it. InstansiateItem hands back the oldest parked object, or clones the prefab when the
 * queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LansaRen.Cangkulan.View.Multiplayer
{
    public class OneQueueViewFactory : MonoBehaviour
    {
        [SerializeField]
        private GameObject _itemPrefab;
        [SerializeField]
        private Transform _poolLocation;

        Queue<GameObject> prefabPool = new Queue<GameObject>();

        /// <summary>
        /// Requires a RectTransform on the object. The object is reparented without keeping its
        /// world position and snapped to the pool's anchor.
        /// </summary>
        public void AddPoll(GameObject prefab)
        {
            prefab.transform.SetParent(_poolLocation, false);
            RectTransform rect = prefab.GetComponent<RectTransform>();
            rect.anchoredPosition = Vector2.zero;

            prefabPool.Enqueue(prefab);
        }

        private GameObject GetViewFromPool()
        {
            if (prefabPool.Count == 0)
            {
                return Instantiate(_itemPrefab);
            }
            else
            {
                GameObject prefab = prefabPool.Dequeue();
                return prefab;
            }
        }
        public GameObject InstansiateItem()
        {

            GameObject card = GetViewFromPool();
            return card;
        }
    }
}
