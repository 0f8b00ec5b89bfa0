/*
 * Version check callback with the server version as an int.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.Lang;

namespace LansaRen.PHPServerConn.HttpRequest.Util
{
    public delegate void OnVersionRequestHandler(int serverVersion);
}
