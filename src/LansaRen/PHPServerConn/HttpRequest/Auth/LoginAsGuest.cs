/*
 * Guest login success callback, which gets a session key in addition to the session id and expiry
 * time.
 */
using System;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.HttpRequest.User;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    public delegate void OnLoginAsGuestRequestHandler(
            string sessionId, string sessionKey, DateTime sessionExpiredTime
            );
}
