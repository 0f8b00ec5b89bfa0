/*
 * Device registration success callback with the returned registration code.
 */
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.HttpRequest.Util;
using UnityEngine;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    public delegate void OnRegDeviceRequestHandler(string regCode);
}
