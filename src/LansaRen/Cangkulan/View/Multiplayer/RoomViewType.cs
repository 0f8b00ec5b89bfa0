/*
 * Room view themes, Dark 0 and Light 1.
 */
using LansaRen.Cangkulan.Controller.Multiplayer;

namespace LansaRen.Cangkulan.View.Multiplayer
{
    public enum RoomViewType
    {
        Dark,
        Light
    }
}
