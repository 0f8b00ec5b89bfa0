/// <summary>
/// Nine screen anchors in three rows, numbered 0 (UpperLeft) to 8 (LowerRight).
/// </summary>
public enum ScreenPosition {
    UpperLeft, UpperMiddle, UpperRight,
    Left, Middle, Right,
    LowerLeft, LowerMiddle, LowerRight
}
