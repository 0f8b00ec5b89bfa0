/*
 * Holds a fixed layout value: FirstTurnNotificationPos returns a new Vector2 (0, 15) on every
 * read.
 */
namespace LansaRen.Cangkulan.View
{
    using UnityEngine;

    public struct InGameViewConfigurator
    {
        public static Vector2 FirstTurnNotificationPos
        {
            get
            {
                return new Vector2(0f, 15f);
            }
        }
    }
}
