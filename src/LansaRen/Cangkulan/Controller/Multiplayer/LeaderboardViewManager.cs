/*
 * Fills a vertical leaderboard list with one row per entry, taking rows from a factory and handing
 * them back to it when the list is rebuilt. Rows are kept in _listLeaderboard in entry order, so a
 * picture that arrives later can be set by the index its entry had.
 */
using LansaRen.Cangkulan.Model;
using UnityEngine;
using LansaRen.Cangkulan.View.Multiplayer;
using System.Collections.Generic;
using LansaRen.Utility;

namespace LansaRen.Cangkulan.Controller.Multiplayer
{
    public class LeaderboardViewManager : MonoBehaviour
    {
        [SerializeField]
        private OneQueueViewFactory _factory;
        [SerializeField]
        private ListViewVerticalGenerator _listViewGenerator;
        [SerializeField]
        private List<GameObject> _listLeaderboard = new List<GameObject>();

        public ListViewVerticalGenerator ListViewGenerator
        {
            get{
                return _listViewGenerator;
            }
        }

        /// <summary>
        /// Returns every shown row to the factory with AddPoll before emptying both the tracked
        /// list and the generator's list.
        /// </summary>
        public void ClearListRoom()
        {
            for (int i = 0, j = _listLeaderboard.Count; i < j; ++i)
            {
                _factory.AddPoll(_listLeaderboard[i]);
            }
            _listLeaderboard.Clear();
            _listViewGenerator.ClearList();
        }

        public void ShowLeaderboard(LeaderboardItem[] leaderboard)
        {
            int totalRoom = leaderboard.Length;

            // Clearing first hands back the previous rows, so repeated calls don't stack rows from
            // earlier calls.
            ClearListRoom();
            for (int i = 0; i < totalRoom; i++)
            {
                Debug.LogFormat("index i : {0}",i);
                LeaderboardItem leaderboardItem = leaderboard[i];
                LeaderboardViewer viewer = _factory.InstansiateItem().GetComponent<LeaderboardViewer>();
                viewer.Rank.text = leaderboardItem.Rank.ToString();
                // With no photo, the texture a pooled row had from its earlier use is cleared.
                if (leaderboardItem.ProfilePicture != null)
                {
                    viewer.ProfilePicture.texture = leaderboardItem.ProfilePicture;
                }
                else
                {
                    viewer.ProfilePicture.texture = null;
                }
                viewer.Name.text = leaderboardItem.Name;
                viewer.Wins.text = leaderboardItem.Wins.ToString();
                viewer.Level.text = leaderboardItem.Level.ToString();
                viewer.Gems.text = NumberFormatManager.ToStringMoneyFormat(leaderboardItem.Gems);
                _listLeaderboard.Add(viewer.gameObject);
                // The last argument is true only for the final entry, e.g. with 3 entries only i =
                // 2 passes true.
                _listViewGenerator.GenerateList(
                                                        i,
                                                        viewer.gameObject,
                                                        (i == totalRoom - 1)
                                                );
            }
        }

        /// <summary>
        /// Sets the picture on the row at index, as placed by ShowLeaderboard; any failure, such as
        /// an index outside the shown rows, is caught and logged instead of thrown.
        /// </summary>
        public void UpdateProfilePictureAtIndex(int index, Texture2D picture)
        {
            try
            {
                _listLeaderboard[index].GetComponent<LeaderboardViewer>().ProfilePicture.texture = picture;
            } catch {
                Debug.LogErrorFormat("UpdateProfilePictureAtIndex fail at index : {0}, cause out of range", index);
            }

        }
    }
}
