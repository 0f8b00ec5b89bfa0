using System;

namespace Assets.Scripts.Connectors.Operations
{
    /// <summary>
    /// One quick-chat phrase; its position in ChatLibrary.QuickChatCodes is the code sent over the
    /// network.
    /// </summary>
    [Serializable]
    public class QuickChatCode
    {
        public string QuickChat;
    }
}
