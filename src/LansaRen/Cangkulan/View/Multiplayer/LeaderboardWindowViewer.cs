/*
 * Declares no members, so the component adds no state or behaviour of its own.
 */
using UnityEngine;

namespace LansaRen.Cangkulan.View.Multiplayer
{
    public class LeaderboardWindowViewer : MonoBehaviour
    {
    }
}
