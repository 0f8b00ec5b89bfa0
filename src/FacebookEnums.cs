/// <summary>
/// Maps app request action types, request states and profile image sizes to integer codes starting
/// at 0.
/// </summary>
public enum FBAppRequestActionType
{
    Send = 0,
    AskFor = 1,
    Turn = 2,
    Undefined = 3
}

public enum FBAppRequestState
{
    Pending = 0,
    Deleted = 1
}

public enum FacebookProfileImageSize
{
    large = 0,
    normal = 1,
    small = 2,
    square = 3
}
