/*
 * Button handlers that reload the SinglePlayer scene for another round or go back to the MainMenu
 * scene.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.Controller
{
    public class WinnerMenuManager : MonoBehaviour
    {
        public void PlayAgain()
        {
            Application.LoadLevel("SinglePlayer");
        }

        public void ExitGame()
        {
            Application.LoadLevel("MainMenu");
        }
    }
}
