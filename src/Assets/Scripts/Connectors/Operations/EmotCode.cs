using System;
using UnityEngine;

namespace Assets.Scripts.Connectors.Operations
{
    /// <summary>
    /// One emoticon; its position in ChatLibrary.EmotCodes is the code sent over the network.
    /// </summary>
    [Serializable]
    public class EmotCode
    {
        public Sprite Emoticon;
    }
}
