/*
 * Asks the server for the names of the given Facebook ids. Both success and failure reach the
 * handler as an FBUserNameResult.
 */
using System;
using System.Collections.Generic;
using LansaRen.PHPServerConn.Base;

namespace LansaRen.PHPServerConn.HttpRequest.User
{
    /// <summary>
    /// Names in the order of the ids sent.
    /// </summary>
    public class FBUserNameResult : ActionResult
    {
        public string[] FbNameList;
    }

    public class FBUserNameRequest : BaseRequest
    {
        public Action<FBUserNameResult> OnFBUserNameRequestComplete;

        public void SendRequest(string[] fbIds)
        {
            List<string> fields = new List<string>();
            foreach (string id in fbIds)
            {
                // Repeating the key sends an array: ids a and b post fb_ids[]=a&fb_ids[]=b, and an
                // empty array posts only the session fields.
                fields.Add("fb_ids[]");
                fields.Add(id);
            }
            PostResult(Setting.fbUserName, OnFBUserNameRequestComplete, fields.ToArray());
        }
    }
}
