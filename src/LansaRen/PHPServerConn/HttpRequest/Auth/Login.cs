/*
 * Login success callback with the session id and when that session expires.
 */
using System;
using LansaRen.PHPServerConn.HttpRequest.User;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    public delegate void OnLoginRequestHandler(string sessionId, DateTime sessionExpiredTime);
}
