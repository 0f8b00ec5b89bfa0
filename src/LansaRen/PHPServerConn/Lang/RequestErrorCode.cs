/*
 * Request error codes as int constants, where 0 means no error and 1 to 6 name failures.
 */
namespace LansaRen.PHPServerConn.Lang
{
    /// <summary>
    /// These are int constants rather than an enum, so a code can be passed to an int parameter
    /// without a cast.
    /// </summary>
    public static class RequestErrorCode {
        public const int NONE = 0;
        public const int CONNECTION_ERROR = 1;
        public const int JSON_PARSE_ERROR = 2;
        public const int CHECKSUM_ERROR = 3;
        public const int SERVER_ERROR = 4;
        public const int REGISTRATION_ERROR = 5;
        public const int AUTH_ERROR = 6;
    }
}
