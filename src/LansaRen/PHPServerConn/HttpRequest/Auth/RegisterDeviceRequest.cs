using System;
using LansaRen.PHPServerConn.Base;
using LansaRen.PHPServerConn.HttpRequest.Notification;
using UnityEngine;

namespace LansaRen.PHPServerConn.HttpRequest.Auth
{
    /// <summary>
    /// The device id is made once and kept in PlayerPrefs, so the server sees the same device on
    /// every launch.
    /// </summary>
    public class RegisterDeviceRequest : RegisterBaseRequest
    {
        public OnRegDeviceRequestHandler OnRegDeviceRequestComplete;

        public void SendRequest()
        {
            if (!PlayerPrefs.HasKey("DeviceId"))
            {
                PlayerPrefs.SetString("DeviceId", Guid.NewGuid().ToString("N"));
                PlayerPrefs.Save();
            }
            Post(Setting.registerDevicePath, r => Read<string>(r, "reg_code"),
                code => { RegCode = code; OnRegDeviceRequestComplete(code); },
                "device_id", PlayerPrefs.GetString("DeviceId"), "device_type", ((int)DeviceType.Android).ToString());
        }
    }
}
