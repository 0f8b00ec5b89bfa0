using System.Collections.Generic;
using Assets.Scripts.Connectors.Operations;
using UnityEngine;

/// <summary>
/// Emoticons and quick-chat phrases set in the inspector; an index into either list is the code
/// that players send. Kept across scenes.
/// </summary>
public class ChatLibrary : MonoBehaviour
{
    public List<EmotCode> EmotCodes = new List<EmotCode>();
    public List<QuickChatCode> QuickChatCodes = new List<QuickChatCode>();

    private static ChatLibrary _instance;

    public static ChatLibrary Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Null for an index outside the list.
    /// </summary>
    public EmotCode FindEmote(int index)
    {
        if (index < 0 || index >= EmotCodes.Count)
        {
            return null;
        }
        return EmotCodes[index];
    }

    public QuickChatCode FindQuickChat(int index)
    {
        if (index < 0 || index >= QuickChatCodes.Count)
        {
            return null;
        }
        return QuickChatCodes[index];
    }
}
