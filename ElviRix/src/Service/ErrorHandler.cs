/*
 * Turns numeric error codes from the Errors enum into AsyncProcessResult objects that carry the
 * code and a readable message. A static constructor fills one shared dictionary from code to text
 * before any member is used, and MakeErrorResult looks codes up in it. The public constants give
 * other names for some enum values, and several of them share one value. IsNetworkError classifies
 * a code by its numeric range alone, without consulting the table.
 */
using ElviRix.Features;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElviRix.Service
{
    public class ErrorHandler
    {
        /// <summary>
        /// Private and written only in the static constructor, so after initialization every lookup
        /// reads a table that no longer changes.
        /// </summary>
        static Dictionary<int, string> m_ErrorList;

        /// <summary>
        /// These aliases resolve to enum values at compile time, so a caller passing one to
        /// MakeErrorResult gets that value's table text; for example Process_GeneralError and
        /// AsyncProcessResult_Error_UnknowError both yield "Exception Error".
        /// </summary>
        public const int Service_StreamNotFound = (int)Errors.E_XML_EXCEPTION_ERROR;
        public const int Process_SenderNotAchievement = (int)Errors.A_ACHIEVEMENT_EXCEPTION_ERROR;
        public const int Process_SenderNotAnnouncement = (int)Errors.an_ANNOUNCEMENT_EXCEPTION;
        public const int Achivement_MisMatch = (int)Errors.A_ACHIEVEMENT_ID_INVALID;
        public const int Process_XmlError = (int)Errors.E_XML_FORMAT_ERROR;
        public const int Process_ParseError = (int)Errors.E_FORMAT_EXCEPTION_ERROR;
        public const int Process_GeneralError = (int)Errors.E_EXCEPTION_ERROR;
        /// <summary>
        /// Has the same value as Service_StreamNotFound, so both produce the message stored for
        /// E_XML_EXCEPTION_ERROR.
        /// </summary>
        public const int AsyncProcessResult_Error_ParseResult = (int)Errors.E_XML_EXCEPTION_ERROR;
        public const int AsyncProcessResult_Error_Sender = (int)Errors.E_PLAYER_EXCEPTION_ERROR;
        /// <summary>
        /// Shares E_XML_FORMAT_ERROR with Process_XmlError; once converted to int the two names
        /// cannot be told apart.
        /// </summary>
        public const int AsyncProcessResult_Error_BadXmlString = (int)Errors.E_XML_FORMAT_ERROR;
        public const int AsyncProcessResult_Error_StringTransformToBoolean = (int)Errors.E_FORMAT_EXCEPTION_ERROR;
        public const int AsyncProcessResult_Error_UnknowError = (int)Errors.E_EXCEPTION_ERROR;

        /// <summary>
        /// Groups session-related codes; InvalidSessionCredential maps to the push-notification
        /// registration entry, not to E_SESSION_INVALID.
        /// </summary>
        public static class ErrorCodes
        {
            public const int SessionInvalid = (int)Errors.E_SESSION_INVALID;
            public const int InvalidSessionCredential = (int)Errors.GS_GAMESESSION_UNREGISTER_GAMESSION_INVALD;
        }

        /// <summary>
        /// Checks the range 1 to 767 inclusive: 404 gives true, while 0 and 768 give false.
        /// RESTTransport stores raw HTTP status codes as error codes, so every standard HTTP status
        /// counts as a network error here.
        /// </summary>
        public static bool IsNetworkError(int ErrorCode)
        {
            return ErrorCode > 0 && ErrorCode < 768;
        }

 
        /// <summary>
        /// Returns a new, non-null result on every path.
        /// </summary>
        public static AsyncProcessResult MakeErrorResult(int ErrorCode)
        {
            string msg = null;
            // TryGetValue leaves msg null for an unregistered code, and the check below relies on
            // that.
            m_ErrorList.TryGetValue(ErrorCode, out msg);

            AsyncProcessResult result = new AsyncProcessResult();
            // The code and message are copied only for a positive code that is in the table; a
            // zero, negative or unregistered code yields a result left at its default fields.
            if (ErrorCode > 0 && msg != null)
            {
                result.ErrorCode = ErrorCode;
                result.ErrorMessage = msg;
            }

            return result;

        }

        /// <summary>
        /// Runs once, before the first access to any static member, and builds the whole table; if
        /// it throws, every later use of the class throws TypeInitializationException.
        /// </summary>
        static ErrorHandler()
        {
            #region Debug Error

            // Each Add below throws on a key that is already present, so every Errors member
            // listed needs a distinct numeric value across all regions, not only within its own
            // region.
            m_ErrorList = new Dictionary<int,string>();

            // Entries with blank text still count as registered, so MakeErrorResult sets the code
            // for them whenever it is positive.
            m_ErrorList.Add((int)Errors.E_NOERROR, "");
            m_ErrorList.Add((int)Errors.E_UNKNOW_ERROR_TYPE, "Unknow type error");

            #endregion        
            

            #region Network Error

            // RESTTransport.RequestCallback asks for this entry when a WebException carries no
            // HTTP response, and its text reaches callers unchanged.
            m_ErrorList.Add((int)Errors.NE_RESPONSE_ERROR, "Http Rquest Error.");
            m_ErrorList.Add((int)Errors.NE_NETWORK_INVALID, "Network is invalid.");

            // Http Status Code Error.
            m_ErrorList.Add((int)Errors.E_HTTP_NOTFOUND, "Http Request Error. HttpStatusCode is NotFound(404), the requested resource does not exist on the server.");

            // Blank text, like the E_NOERROR entry; registering it makes MakeErrorResult set the
            // code instead of leaving the result at its defaults.
            m_ErrorList.Add((int)Errors.NE_MAX_ERROR, "");

            #endregion


            #region Exception Error

            // Reached through Process_XmlError and AsyncProcessResult_Error_BadXmlString.
            m_ErrorList.Add((int)Errors.E_XML_FORMAT_ERROR, "XML format error");
            // Reached through Service_StreamNotFound and AsyncProcessResult_Error_ParseResult.
            m_ErrorList.Add((int)Errors.E_XML_EXCEPTION_ERROR, "Can not get the target instances of Text format");
            m_ErrorList.Add((int)Errors.E_SESSION_EXCEPTION_ERROR, "Can not get Game session from Transport instances");
            // Reached through AsyncProcessResult_Error_Sender; F_TOPROFILE_EXCEPTION below has the
            // same text but must still have a different number.
            m_ErrorList.Add((int)Errors.E_PLAYER_EXCEPTION_ERROR, "Can not get Player from Transport instances");

            m_ErrorList.Add((int)Errors.E_IMAGE_EXCEPTION_MOCKTRANSPORT_NULL, "Can not get image from Mock Transport instances");
            m_ErrorList.Add((int)Errors.E_IMAGE_EXCEPTION_HTTPTRANSPORT_NULL, "Can not get image from Http Transport instances");
            m_ErrorList.Add((int)Errors.E_FILE_EXCEPTION_MOCKTRANSPORT_NOT_FOUND, "FileNotFoundException from Mock Transport");

            // Looked up through ErrorCodes.SessionInvalid.
            m_ErrorList.Add((int)Errors.E_SESSION_INVALID, "Game Session is Invalid");
            // RESTTransport asks for this entry for exceptions that are not WebException, then
            // overwrites the message with the exception's own while keeping the code.
            m_ErrorList.Add((int)Errors.E_EXCEPTION_ERROR, "Exception Error");
            // Reached through Process_ParseError and
            // AsyncProcessResult_Error_StringTransformToBoolean.
            m_ErrorList.Add((int)Errors.E_FORMAT_EXCEPTION_ERROR, "Format Exception Error");
            m_ErrorList.Add((int)Errors.E_XML_NULL, "Can not get non-null value from XML node");
            m_ErrorList.Add((int)Errors.E_SENDER_EXCEPTION_ERROR, "Can not get sneder from Transport instances");
            #endregion


            #region NorroNexGameManager

            // No alias constant above points at the codes in this region, so they are reached only
            // by their enum names.
            m_ErrorList.Add((int)Errors.XG_GAMEID_NULL, "Game ID is null");
            m_ErrorList.Add((int)Errors.XG_GAME_STATE_INVALID, "Unknow Feature States");

            #endregion


            #region GameSession
            // In this region only GS_GAMESESSION_UNREGISTER_GAMESSION_INVALD has an alias,
            // ErrorCodes.InvalidSessionCredential.
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_ID, "Game Session ID is null");
            
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNERACCOUNTNAME_INVALID, "Account name on server is not same with local player");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_ANONYMOUSID_INVALID, "Anonymous ID of Session is not same with local Anonymous");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_PLAYERTYPE_INVALID, "Unknow Player type");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_GAMEID_INVALID, "Game ID of Session is not same with local object");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_STATE_INVALID, "Game session is not on active state");

            m_ErrorList.Add((int)Errors.GS_GAMESESSION_MG_INVALID, "Game session is not same with local system");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_INVALID, "Logon or Crate Account Fail, Game session owner still is Anonymous");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_TICKET_NOT_EXIST, "Can not get the Player Ticket from Owner player");

            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_SOURCE_NULL, "The Owner of Game Session Can not be null");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_IDENTIFY_FAIL, "The Owner of ID on server is not same with local owner player");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_ACCOUNTNAME_FAIL, "The Owner of Account name on server is not same with local owner player");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_OWNER_TICKET_CURRENTPLAYER_NOT_EXIST, "Can not get the Player Ticket from current player");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_STATE_NOT_VAILD_WHENFINISHED, "Game session states is Active or Start when CloseSession completed");
            
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_UNREGISTER_GAMESSION_INVALD, "Register PushNotificationUri failed, Game session is not Valid");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_INVALID, "Register PushNotificationUri failed");
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_UNREGISTER_PUSH_NOTIFICATION_XML_PARSE_INVALID, "Register PushNotificationUri failed, XML parse failed");
            
            
            // Unlike the MAX_ERROR entries in the network and leaderboard regions, this one
            // carries a message, so a lookup returns real text.
            m_ErrorList.Add((int)Errors.GS_GAMESESSION_MAX_ERROR, "Social login Owner or GameSession is null");
            
            #endregion

            #region Leaderboard

                // The leaderboard and game-list codes share this region, and none of them has an
                // alias constant.
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_ID, "Leaderboard ID and Title can not be null");
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_PLAYER_ID, "Online player ID can not be null");
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_PLAYER_ACCOUNTNAME, "The account name of online player can not be null");
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_PLAYER_STATE, "Get the invalid state of online player");
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_DATATYPE, "Can not get Leaderboard DataType from get Leaderboards");
                m_ErrorList.Add((int)Errors.L_LEADERBOARDS_DATATYPE_INVALID, "Invalid Leaderboard DataType from get Leaderboards");

                m_ErrorList.Add((int)Errors.L_GETGAMES_ID_NULL, "Game ID and Name can not be null when get game list");

                m_ErrorList.Add((int)Errors.L_GETGAMES_INVALID, "GameCategories is null");
                m_ErrorList.Add((int)Errors.L_GETGAMES_INVALID1, "The game that is beeing promoted is invalid.");

                // Blank text, like NE_MAX_ERROR; a positive value here still produces a result
                // with the code set.
                m_ErrorList.Add((int)Errors.L_MAX_ERROR, "");
            #endregion


            #region Submitscore

                // Score submission codes, reached only by their enum names.
                m_ErrorList.Add((int)Errors.SS_LEADERBOARD_INSTANCE_NULL, "Leaderboard instance can not be null");
                m_ErrorList.Add((int)Errors.SS_LEADERBOARD_ID_NULL, "Leaderboard ID can not be null when submit score");
                m_ErrorList.Add((int)Errors.SS_LEADERBOARD_ID_INVALID, "Leaderboard ID is not same with local system when submit score");
            #endregion


            #region Achievement

                // Reached through Process_SenderNotAchievement.
                m_ErrorList.Add((int)Errors.A_ACHIEVEMENT_EXCEPTION_ERROR, "Can not get achievement from Transport instances");
                // Reached through Achivement_MisMatch.
                m_ErrorList.Add((int)Errors.A_ACHIEVEMENT_ID_INVALID,"The achievement ID is not same with profile id");
            #endregion


            #region PlayerProfile

                m_ErrorList.Add((int)Errors.PP_GETGAMESC_GAME_GAMEID_NULL, "The ID or Name of player's game can not be null");
                m_ErrorList.Add((int)Errors.PP_GETGAMESC_GAMESC_GAMID_NULL, "The Game ID or Game Name of player's score can not be null");
                m_ErrorList.Add((int)Errors.PP_GETGAMESC_GAMESC_LEADERBOARD_NULL, "The Leaderboard of player's score can not be null");
                m_ErrorList.Add((int)Errors.PP_GETGAMESC_GAMESC_PARAMETER_NULL, "The ID of Firends can not be null");
                m_ErrorList.Add((int)Errors.PP_GETMYACHIEVEMENTS_EXCEPTION, "The Player ID and Account Name of My Achievements can not be null");
                m_ErrorList.Add((int)Errors.PP_GETMYACHIEVEMENTS_ID_NOTEQUAL, "The Player ID of My Achievements is not same with local player");
                m_ErrorList.Add((int)Errors.PP_GETMYACHIEVEMENTS_ACCOUNTNAME_NOTEQUAL, "The Player Account Name of My Achievements is not same with local player");
                
                m_ErrorList.Add((int)Errors.PP_EXCEPTION_PLAYERID_NULL, "The ID of Player Profile can not be null");
                m_ErrorList.Add((int)Errors.PP_EXCEPTION_PLAYERINVALID_STATE, "Get the invalid online state of Player Profile");
                m_ErrorList.Add((int)Errors.PP_EXCEPTION_PLAYERFOLLOWINVALID_STATE, "Get the invalid Follow state of Player Profile");
                m_ErrorList.Add((int)Errors.PP_EXCEPTION_PLAYERPROFILE_NULL, "Can not get Player Profile");

            #endregion

            #region PlayerPhoto
            // Five photo upload failures, each with its own message and none with an alias.
            m_ErrorList.Add((int)Errors.PP_UPLOAD_PLAYERPHOTO_URL_OR_PHOTO_NULL, "Url or Photo is null when upload a Player photo.");
            m_ErrorList.Add((int)Errors.PP_UPLOAD_PLAYERPHOTO_WEBREQUEST_FAILED, "Can not create a POST http request when upload a Player photo.");
            m_ErrorList.Add((int)Errors.PP_UPLOAD_PLAYERPHOTO_STREAM_NULL, "POST Stream or Upload datas is null when upload a Player photo.");
            m_ErrorList.Add((int)Errors.PP_UPLOAD_PLAYERPHOTO_FAILED, "Upload Player photo Failed.");
            m_ErrorList.Add((int)Errors.PP_UPLOAD_PLAYERPHOTO_PLAYER_INVALID, "The player must be login.");
            #endregion

            #region Follow

                // Same text as E_PLAYER_EXCEPTION_ERROR but a separate key, so the two codes must
                // differ numerically.
                m_ErrorList.Add((int)Errors.F_TOPROFILE_EXCEPTION, "Can not get Player from Transport instances");
                m_ErrorList.Add((int)Errors.F_TOPROFILE_INVALIDSTATE, "Get the invalid Follow state of Player in Follow Method");
            #endregion

            #region XNews

                m_ErrorList.Add((int)Errors.X_PUBLISHER_INVALIDSTATE, "Get the invalid online state of News Publisher");
                m_ErrorList.Add((int)Errors.X_NEWS_EXCEPTION, "Can not get XNews from Transport instances");
                m_ErrorList.Add((int)Errors.X_FOLLOW_FOLLOWERANONYMOUS, "Can not follow with Anonymous Player");
                m_ErrorList.Add((int)Errors.X_PARSE_LIST_EXCEPTION, "XML LINQ Parse XML Failed");
                m_ErrorList.Add((int)Errors.X_LIKE_SERVERRESPONSE_FALSE, "Server Method failed");
                m_ErrorList.Add((int)Errors.X_LIKESTATUS_RESPONSE_ERROR, "Return status ID inconsistent with local status");
            #endregion

            #region HubMessage Error
            // Blank message; like the other blank entries it still marks the code as registered.
            m_ErrorList.Add((int)Errors.HM_UNKNOW_TYPE, "");
            #endregion

            #region Announcement
                // Reached through Process_SenderNotAnnouncement.
                m_ErrorList.Add((int)Errors.an_ANNOUNCEMENT_EXCEPTION, "Can not get Announcement from Transport instances");
            #endregion

            #region SocialLoginResult

                m_ErrorList.Add((int)Errors.sr_GETPROVIDERS_IDENTIFY, "GetProviders the member id different from the current user");
                m_ErrorList.Add((int)Errors.sr_GETPROVIDERS_SOCIALLIST_NULL, "GetProviders: SocialList is null");
                
                m_ErrorList.Add((int)Errors.sr_ADDSTATUS_MYSTATUS_INVALID, "AddStatus Error: myStatus is invalid");
                m_ErrorList.Add((int)Errors.sr_ADDSTATUS_PLAYERID_INVALID, "AddStatus Error: playerID don't match");
                m_ErrorList.Add((int)Errors.sr_SOCIALLOGINRESULT_GETPLAYER_SENDER_IVALID, "Sender is not MyPlayer when get the Social Login Result");
            #endregion


            #region MyPlayer
            // A new code needs an Add in this constructor; until it has one, MakeErrorResult
            // returns a default result for it.
            m_ErrorList.Add((int)Errors.mP_Update_STATUS_NULL, "NorroNexStatus instance can not be null");
            #endregion
        }
    }
}
