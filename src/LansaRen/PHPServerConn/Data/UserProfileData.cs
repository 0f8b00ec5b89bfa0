namespace LansaRen.PHPServerConn.Data
{
    /// <summary>
    /// The player's profile (no request loads it; the profile comes through the game server).
    /// </summary>
    public class UserProfileData
    {
    }
}
