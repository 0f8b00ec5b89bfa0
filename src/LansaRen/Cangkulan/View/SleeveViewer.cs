/*
 * Keeps a list of Image components that show the card back and swaps all their sprites at once
 * when a new sleeve is chosen. The list is filled by the GetAllSleve context menu command, which
 * scans loaded objects for images using the "card-back" sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LansaRen.Cangkulan.View
{
    public class SleeveViewer : MonoBehaviour
    {
        [SerializeField]
        private Image[] _listSleeve;

        //update all sleve with new skin
        public void UpdateSleeve(Sprite sprite)
        {
            Debug.Log("update sleeve");

            // Null entries are skipped, so a destroyed image left in the list does not stop the
            // update.
            foreach (Image sleeve in this._listSleeve)
            {
                if (sleeve != null)
                {
                    sleeve.sprite = sprite;
                }
            }
        }

        [ContextMenu("Get All Sleve")]
        public void GetAllSleve()
        {
            List<Image> finalList = new List<Image>();
            // FindObjectsOfTypeAll also returns inactive objects, so hidden card backs are found
            // too. Only the first Image on each object is checked.
            GameObject[] allObjects = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
            List<Image> objlist = new List<Image>();

            for (int i = 0; i < allObjects.Length; i++)
            {
                Image obj = allObjects[i].GetComponent<Image>();
                if (obj != null)
                {
                    objlist.Add(obj);
                }
            }

            for (int i = 0; i < objlist.Count; i++)
            {
                try
                {
                    if (objlist[i].sprite != null && objlist[i].sprite.name == "card-back")
                    {
                        finalList.Add(objlist[i]);
                    }
                }
                catch (UnityEngine.UnityException)
                {

                }
            }
            // The previous list is replaced entirely, not merged.
            this._listSleeve = finalList.ToArray();
        }
    }
}
