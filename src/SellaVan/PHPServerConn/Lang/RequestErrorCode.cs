namespace SellaVan.PHPServerConn.Lang
{
    public static class RequestErrorCode {
        /// <summary>
        /// Same names and values as LansaRen.PHPServerConn.Lang.RequestErrorCode; a change to one
        /// leaves the other as it is.
        /// </summary>
        public const int NONE = 0;
        public const int CONNECTION_ERROR = 1;
        public const int JSON_PARSE_ERROR = 2;
        public const int CHECKSUM_ERROR = 3;
        public const int SERVER_ERROR = 4;
        public const int REGISTRATION_ERROR = 5;
        public const int AUTH_ERROR = 6;
    }
}
