/*
 * Declares a MonoBehaviour with no members, so it adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;



namespace LansaRen.Cangkulan.View
{
    public class SettingViewer : MonoBehaviour
    {
    }
}
