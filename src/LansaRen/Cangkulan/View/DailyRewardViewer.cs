/*
 * Draws the daily reward track by giving each slot image one of three looks: the done sprite, the
 * current-claim sprite, or hidden. The look depends on where the slot sits relative to the claim
 * index passed to UpdateView. Slots before the index count as claimed, the slot at the index is
 * the one to claim now, and slots after it stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.View
{
    public class DailyRewardViewer : MonoBehaviour
    {
        [SerializeField]        
        private Sprite _currentClaimSprite, _claimSpriteDone;

        [SerializeField]
        private Image[] _listRewardImage;

        /// <summary>
        /// Any negative index shows only the first slot as current. An index equal to or above the array
        /// length marks every slot done except the last, which shows as current.
        /// </summary>
        public void UpdateView(int currentClaimIndex)
        {
            // An empty array gives every branch's loop nothing to do, so the call only logs.
            int length = _listRewardImage.Length;
            Debug.Log("update daily reward view, current claim : " + currentClaimIndex + ", reward length " + length);
            
            #region number equal, lower than zero or larger than length
            if (currentClaimIndex < 0)
            {
                for (int i = 0; i < length; i++)
                {
                    var reward = _listRewardImage[i];
                    if (i == 0)
                    {
                        reward.gameObject.SetActive(true);
                        reward.sprite = _currentClaimSprite;
                    }
                    else
                        reward.gameObject.SetActive(false);
                }                
            }
            else
            {
                // With seven slots and an index of 9, slots 0 to 5 show as done and slot 6 as
                // current, so every slot is visible.
                if (currentClaimIndex >= length)
                {
                    for (int i = 0; i < length; i++)
                    {
                        var reward = _listRewardImage[i];
                        if (i == length - 1)
                        {
                            reward.gameObject.SetActive(true);
                            reward.sprite = _currentClaimSprite;
                        }                            
                        else
                        {
                            reward.gameObject.SetActive(true);
                            reward.sprite = _claimSpriteDone;
                        }
                            
                    }
                }
                else
                {
                    // In range: with seven slots and an index of 2, slots 0 and 1 show as done,
                    // slot 2 as current, and slots 3 to 6 are hidden.
                    for (int i = 0; i < length; i++)
                    {
                        var reward = _listRewardImage[i];
                        if (i == currentClaimIndex)
                        {
                            reward.gameObject.SetActive(true);
                            reward.sprite = _currentClaimSprite;
                        }
                        else if (i < currentClaimIndex)
                        {
                            reward.gameObject.SetActive(true);
                            reward.sprite = _claimSpriteDone;
                        }
                        else
                        {
                            reward.gameObject.SetActive(false);
                        }
                    }
                }
            }
            #endregion
        }
    }
}
