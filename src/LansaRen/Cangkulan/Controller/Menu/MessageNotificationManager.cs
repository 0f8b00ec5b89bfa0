/*
 * Base class for persistent notification overlays. It shows a message on its own canvas and hides
 * it on request. After each scene load it moves the canvas to the new main camera and sets a sort
 * order for that scene.
 */
using LansaRen.Cangkulan.View;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.Controller.Menu
{
    public class MessageNotificationManager : MonoBehaviour
    {
        #region VARIABELS
        [SerializeField]
        private Text _warningMessage;

        [SerializeField]
        private Canvas _canvas;
        #endregion

        #region PUBLIC FUNCTIONS
        public void ShowNotification(string message)
        {
            _warningMessage.text = message;

            // Requires SettingManager.Instance to exist; its CloseWindow sends a screen event only
            // if the settings panel was open.
            SettingManager.Instance.CloseWindow();

            _canvas.gameObject.SetActive(true);
        }

        public void CloseNotification()
        {
            _canvas.gameObject.SetActive(false);
        }
        #endregion

        #region MONOBEHAVIOUR LIFETIMES
        private void OnLevelWasLoaded(int level)
        {
            CameraCanvasManager.SetCameraCanvas(_canvas, Camera.main);

            // Order 3 in scenes 0 and 1 and 10 elsewhere keeps the message above the instruction
            // canvas, which uses 2 and 8.
            if (level == 0 || level == 1)
            {
                _canvas.sortingOrder = 3;
            }
            else
            {
                _canvas.sortingOrder = 10;
            }
        }
        #endregion
    }
}
