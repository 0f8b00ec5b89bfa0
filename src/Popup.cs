/// <summary>
/// Popup kinds stored as bytes; there is no member for 3, so WinRound is 4 and WinGame is 5.
/// </summary>
public enum Popup : byte
{
    DoubleTurn = 0,
    ExchangeCard = 1,
    BalanceCard = 2,
    WinRound = 4,
    WinGame = 5
}

/// <summary>
/// Popup kinds for errors (0) and information (1).
/// </summary>
public enum PopupType : byte
{
    PopupError,
    PopupInfo
}
