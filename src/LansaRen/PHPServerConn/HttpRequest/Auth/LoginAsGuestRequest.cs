using System;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    /// <summary>
    /// An empty session key asks for a new guest; the answer's key resumes that guest next time.
    /// </summary>
    public class LoginAsGuestRequest : RegisterBaseRequest
    {
        public OnLoginAsGuestRequestHandler OnLoginAsGuestRequestComplete;

        public void SendRequest(string sessionKey)
        {
            Post(Setting.loginGuestPath, r => (Read<string>(r, "session_id"), Read<string>(r, "session_key"), Read<DateTime>(r, "expires")),
                v => { SessionId = v.Item1; OnLoginAsGuestRequestComplete(v.Item1, v.Item2, v.Item3); },
                "session_key", sessionKey);
        }
    }
}
