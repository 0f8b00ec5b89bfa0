/*
 * Profile callback with the loaded user profile data.
 */
using LansaRen.PHPServerConn.Data;

namespace LansaRen.PHPServerConn.HttpRequest.User
{
    public delegate void OnProfileRequestHandler(UserProfileData userProfile);
}
