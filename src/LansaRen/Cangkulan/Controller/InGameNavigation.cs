/*
 * Shows or hides the assigned settings UI object: OpenUISetting activates it, CloseMenu
 * deactivates it.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    public class InGameNavigation : MonoBehaviour
    {
        public GameObject UISetting;

        public void OpenUISetting()
        {
            UISetting.SetActive(true);
        }
        
        public void CloseMenu()
        {
            UISetting.SetActive(false);
        }
    }
}
