/*
 * Logs in with a Facebook access token and a player name. On success the answer's session id is
 * stored in BaseRequest.SessionId, so every later request sends it, before the handler gets it
 * with its expiry.
 */
using System;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    public class LoginRequest : RegisterBaseRequest
    {
        public OnLoginRequestHandler OnLoginRequestComplete;

        public void SendRequestFacebook(string fbAccessToken, string playerName)
        {
            Post(Setting.loginPath, r => (Read<string>(r, "session_id"), Read<DateTime>(r, "expires")),
                v => { SessionId = v.Item1; OnLoginRequestComplete(v.Item1, v.Item2); },
                "fb_token", fbAccessToken, "name", playerName);
        }
    }
}
