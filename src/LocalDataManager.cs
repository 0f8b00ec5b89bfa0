/// <summary>
/// Key names for locally stored player data and settings, kept as plain string constants. The class
/// is declared outside any namespace, so code anywhere can use it without a using directive. MyData
/// pairs the name, gem, level, win, exp and total match keys with PlayerPrefs, and the selected
/// table and sleeve keys with ObscuredPrefs. The values are the stored key names themselves.
/// Renaming a string therefore leaves any value already saved under the old name unread on a
/// device. FirstTimeOpen has the same text as AnalyticsEventNameManager.FirstTimeOpenEvent, but the
/// two constants are separate.
/// </summary>
public class LocalDataManager
{    
    public const string FirstTimeOpen = "FirstTimeOpen";

    public const string HasLoginKey = "HasLogin";
    public const string PlayerSessionGuestModeKey = "SessionGuestModeId";
    public const string PlayerLoginTypeKey = "LoginType";
    public const string PlayerNameKey = "Name";
    public const string PlayerLevelKey = "Level";
    public const string PlayerGemKey = "Gem";
    public const string PlayerRegCodeKey = "RegCode";
    public const string PlayerWinKey = "Win";
    public const string PlayerExpKey = "Exp";
    public const string PlayerWinRateKey = "WinRate";
    public const string PlayerTotalMatchKey = "TotalMatch";
    public const string PlayerSelectedTableKey = "PlayerSelectedTable";
    public const string PlayerSelectedSleeveKey = "PlayerSelectedSleeve";
    public const string UnfinishPlainSignedDataKey = "UnfinishPlainSignedData";
    public const string UnfinishSignatureKey = "UnfinishSignature";
    public const string UnfinishReceiptKey = "UnfinishReceipt";
    public const string ProfilePicture = "ProfilePicture";
    public const string WidthProfilePicture = "WidthProfilePicture";
    public const string HeightProfilePicture = "HeightProfilePicture";
    public const string DateLoginKey = "DateLogin";
    public const string FirstLoginKey = "FirstLogin";

    public const string PlayHighCardSettingKey = "PlayHighCardSetting";
    public const string EnableMusicSettingKey = "EnableMusicSetting";
    public const string EnableAnimationKey = "EnableAnimation";
    public const string EnableNotificationKey = "EnableNotification";
    public const string RegDeviceGCMKey = "HasRegDeviceGCM";
    public const string SendNotifStatusKey = "SendNotifStatus";

    public const string InGameKey = "InGame";
    
    public const string FBIDKey = "FBID";
    
    public const string ProfilePictureLoadCounterKey = "ProfilePictureLoadCounter";

    public const string ReceiptKey = "Receipt";
}
