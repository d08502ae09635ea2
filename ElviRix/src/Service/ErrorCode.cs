namespace ElviRix.Service
{
    /// <summary>
    /// Result codes of the feature calls and services, each an Errors code so that ErrorHandler
    /// gives it a message; SUCCESS is 0.
    /// </summary>
    public static class ErrorCode
    {
        public const int SUCCESS = (int)Errors.E_NOERROR;
        public const int NOT_SIGNED_IN = (int)Errors.E_SESSION_INVALID;
        public const int NOT_CURRENT_GAME = (int)Errors.L_GETGAMES_INVALID1;
        public const int GAME_HAS_NO_ID = (int)Errors.XG_GAMEID_NULL;
        public const int GET_PROFILE_FAILED = (int)Errors.E_SESSION_INVALID;
        public const int REQUEST_FAILED = (int)Errors.NE_RESPONSE_ERROR;
        public const int NoResultReturned = (int)Errors.E_XML_EXCEPTION_ERROR;
        public const int TaskNotFound = (int)Errors.E_SENDER_EXCEPTION_ERROR;
        public const int SenderNotFound = (int)Errors.E_SENDER_EXCEPTION_ERROR;
        public const int XmlParseError = (int)Errors.E_XML_FORMAT_ERROR;
        public const int FormatError = (int)Errors.E_FORMAT_EXCEPTION_ERROR;
        public const int UnknownError = (int)Errors.E_EXCEPTION_ERROR;
        public const int CreateRequestFailed = (int)Errors.PP_UPLOAD_PLAYERPHOTO_WEBREQUEST_FAILED;
        public const int RequestStreamFailed = (int)Errors.PP_UPLOAD_PLAYERPHOTO_STREAM_NULL;
        public const int UploadFailed = (int)Errors.PP_UPLOAD_PLAYERPHOTO_FAILED;
        public const int NorroNexError = (int)Errors.NE_NETWORK_INVALID;
    }

    /// <summary>
    /// Result codes of the player's own calls.
    /// </summary>
    public static class ErrorCodes
    {
        public const int MissingServiceAPIPathIDError = (int)Errors.PP_UPLOAD_PLAYERPHOTO_URL_OR_PHOTO_NULL;
        public const int OnlyAccessedByAnonymousPlayer = (int)Errors.X_FOLLOW_FOLLOWERANONYMOUS;
        public const int InvalidGameSession = (int)Errors.E_SESSION_INVALID;
        public const int OnlyAccessedByRegisteredPlayer = (int)Errors.PP_UPLOAD_PLAYERPHOTO_PLAYER_INVALID;
        public const int NotInGame = (int)Errors.E_SESSION_INVALID;
    }

    /// <summary>
    /// Result codes of the calls that need a valid session and a signed-in player.
    /// </summary>
    public static class ErrorResult
    {
        public const int ERR_SESSION_INVALID = (int)Errors.E_SESSION_INVALID;
        public const int ERR_NEED_LOGIN = (int)Errors.PP_UPLOAD_PLAYERPHOTO_PLAYER_INVALID;
    }
}
