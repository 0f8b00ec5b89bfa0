/*
 * Device platforms numbered from 1 (PC) to 6 (WP).
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Notification
{
    public enum DeviceType
    {
        PC = 1,
        Mac = 2,
        Android = 3,
        IOS = 4,
        Web = 5,
        WP = 6,
        /// <summary>
        /// Count takes the next value, 7, one above the last platform.
        /// </summary>
        Count,
    }
}
