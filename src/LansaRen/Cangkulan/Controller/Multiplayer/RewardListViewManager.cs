/*
 * Fills reward rows from a pooled factory and keeps one detail view for the chosen reward. A row
 * tap hands its reward to StartToClaimAction; the caller is expected to call OpenDetail, which
 * stores the reward in _detailReward. The detail button, wired once in Awake, claims whatever
 * _detailReward holds when pressed.
 */
using System;
using System.Collections.Generic;
using LansaRen.Cangkulan.View.Multiplayer;
using LansaRen.Utility;
using SellaVan.PHPServerConn.Data;
using UnityEngine;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    /// <summary>
    /// Shows the reward list and one reward's detail. A tap on a row starts the claim
    /// (StartToClaimAction); the detail's button claims it (ReadyToClaimRewardAction).
    /// </summary>
    public class RewardListViewManager : MonoBehaviour
    {
        [SerializeField]
        private OneQueueViewFactory _factory;
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator;
        [SerializeField]
        private GameObject _detailPanel;
        [SerializeField]
        private RewardView _detailView;

        private List<GameObject> _listReward = new List<GameObject>();
        private RewardData _detailReward;

        public Action<RewardData> StartToClaimAction;
        public Action<RewardData> ReadyToClaimRewardAction;

        private void Awake()
        {
            // Registered once; the delegate reads _detailReward at click time rather than
            // capturing a reward.
            _detailView.Button.onClick.AddListener(delegate
            {
                ReadyToClaimRewardAction(_detailReward);
            });
        }

        public void ShowRewardList(RewardData[] rewards)
        {
            // Earlier rows go back to the pool before new ones are taken, so the list never
            // doubles.
            ClearList();
            int length = rewards.Length;
            for (int i = 0; i < length; i++)
            {
                // A per-iteration local, so each row's delegate captures its own reward.
                RewardData reward = rewards[i];
                RewardView viewer = _factory.InstansiateItem().GetComponent<RewardView>();
                UpdateView(viewer, reward);
                // A pooled viewer may still carry the listener of the reward it showed before.
                viewer.Button.onClick.RemoveAllListeners();
                viewer.Button.onClick.AddListener(delegate
                {
                    StartToClaimAction(reward);
                });
                _listReward.Add(viewer.gameObject);
                // The last flag is true only for the final row.
                _listViewGenerator.GenerateList(i, viewer.gameObject, i == length - 1);
            }
        }

        public void OpenDetail(RewardData reward)
        {
            // Stored before showing, so a press of the detail button claims this reward.
            _detailReward = reward;
            UpdateView(_detailView, reward);
            _detailPanel.SetActive(true);
        }

        public void CloseDetail()
        {
            _detailPanel.SetActive(false);
        }

        /// <summary>
        /// Leaving the reward window: the detail closes and the rows go back to the pool.
        /// </summary>
        public void CloseClaim()
        {
            CloseDetail();
            ClearList();
        }

        private void ClearList()
        {
            // Rows are handed back through AddPoll in list order, then both lists are emptied.
            for (int i = 0, j = _listReward.Count; i < j; ++i)
            {
                _factory.AddPoll(_listReward[i]);
            }
            _listReward.Clear();
            _listViewGenerator.ClearList();
        }

        private static void UpdateView(RewardView viewer, RewardData reward)
        {
            viewer.Title.text = reward.Title;
            // Point is the gem amount shown, in the money format.
            viewer.GemAmount.text = NumberFormatManager.ToStringMoneyFormat(reward.Point);
        }
    }
}
