/*
 * Shared game-controller types: index-based callbacks for attaching, emoticons and quick chat, a
 * text chat callback, and the music and sound effect lists.
 */
using LansaRen.Cangkulan.Controller.Multiplayer;

namespace LansaRen.Cangkulan.Controller
{
    public delegate void AttachMethod(int index);

    /// <summary>
    /// Background music tracks, Title 0, InGame 1, WorldMap 2.
    /// </summary>
    public enum BGM
    {
        Title,
        InGame,
        WorldMap
    }

    /// <summary>
    /// Sound effects with implicit values 0 (TapButton) to 18 (SplitCard), so only appending keeps
    /// the existing numbers.
    /// </summary>
    public enum SFX
    {
        TapButton,
        ConfirmButton,
        Swipe,
        DrawCard,
        GeneralBoosterEffect,
        RoundWinner,
        TimeOut,
        LastCard,
        Win,
        Lose,
        Balance,
        Exchange,
        Ready,
        CardDown,
        AlertTimer,
        CompileCard,
        OpenCompile,
        LevelUp,
        SplitCard,
    }

    public delegate void SendEmoticonHandler(int index);
    public delegate void SendQuickChatHandler(int index);
    public delegate void SendChatHandler(string message);
}


namespace LansaRen.Cangkulan.Controller.HttpRequest
{
    /// <summary>
    /// A second namespace in the same file holds a parameterless purchase-init completion callback.
    /// </summary>
    public delegate void OnInitPurchaseItemCompleteAction();
}
