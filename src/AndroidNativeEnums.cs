/// <summary>
/// Maps Android camera, licensing, plus-button, activity-result, image-format, dialog and gender
/// choices to fixed integer codes.
/// </summary>
public enum AN_CameraCaptureType
{
    Thumbnail = 0,
    FullSizePhoto = 1
}

public enum AN_LicenseRequestResult
{
    /// <summary>
    /// Licensed is 0 and every failure or error is nonzero, with ERROR_UNKNOWN last at 9.
    /// </summary>
    RESULT_LICENSED = 0,
    RESULT_RETRY = 1,
    RESULT_NOT_LICENSED = 2,
    ERROR_CHECK_IN_PROGRESS = 3,
    ERROR_INVALID_PACKAGE_NAME = 4,
    ERROR_INVALID_PUBLIC_KEY = 5,
    ERROR_MISSING_PERMISSION = 6,
    ERROR_NON_MATCHING_UID = 7,
    ERROR_NOT_MARKET_MANAGED = 8,
    ERROR_UNKNOWN = 9
}

public enum AN_PlusBtnAnnotation
{
    ANNOTATION_NONE = 0,
    ANNOTATION_BUBBLE = 1,
    ANNOTATION_INLINE = 2
}

public enum AN_PlusBtnSize
{
    SIZE_SMALL = 0,
    SIZE_MEDIUM = 1,
    SIZE_TALL = 2,
    SIZE_STANDARD = 3
}

public enum AdroidActivityResultCodes
{
    /// <summary>
    /// Success is -1 and cancel is 0, so a zero check must not be read as success.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1
}

public enum AndroidCameraImageFormat
{
    JPG = 0,
    PNG = 1
}

public enum AndroidDialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4,
    CLOSED = 5
}

public enum GoogleGender
{
    Unknown = 0,
    Male = 1,
    Female = 2
}
