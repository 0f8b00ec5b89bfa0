/*
 * Fetches the server's version number. An answer without an integer version reaches
 * OnRequestErrorEvent as a parse error.
 */
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Util
{
    public class VersionRequest : BaseRequest
    {
        public OnVersionRequestHandler OnVersionRequestComplete;

        public void SendRequest()
        {
            Post(Setting.versionPath, r => Read<int>(r, "version"), v => OnVersionRequestComplete(v));
        }
    }
}
