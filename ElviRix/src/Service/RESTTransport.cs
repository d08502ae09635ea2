/*
 * Sends a command to the server as an HTTPS GET and turns the reply or the failure into a response
 * string and an AsyncProcessResult. BeginRequest runs the base setup, builds the URL once and
 * starts the asynchronous call. RequestCallback reads the body, maps failures to error results,
 * closes the response and finishes with EndRequest. Subclasses can reuse RequestCallback because
 * it is protected.
 */
using Microsoft.Xna.Framework;
using ElviRix.Features;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace ElviRix.Service
{
    public class RESTTransport : NorroNexTransport
    {
        HttpWebRequest request;

        internal RESTTransport(NorroNexService service)
            :base(service)
        {

        }

        public override void BeginRequest()
        {
            // The base setup runs before the URL is built.
            base.BeginRequest();

            CreateHttpWebRequest();
            request.BeginGetResponse(RequestCallback, request);
        }

        /// <summary>
        /// Creates the request only on the first call; later calls keep the existing object and its
        /// URL, including the old timestamp.
        /// </summary>
        void CreateHttpWebRequest()
        {
            if (request != null)
            {
                return;
            }

            string url = AtServer(BuildURL());

            request = HttpWebRequest.Create(url) as HttpWebRequest;

            if (request == null)
            {
                throw new Exception("Http Web Request create failed.");
            }
        }

        string BuildURL()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("https://");

            sb.Append(DomainName);
            sb.Append(":443");

            sb.Append("/");
            sb.Append("method/");
            sb.Append(Command);

            sb.Append("?");

            foreach (var item in Parameters)
            {
                sb.Append(Uri.EscapeDataString(item.Key ?? ""));
                sb.Append("=");
                sb.Append(Uri.EscapeDataString(item.Value ?? ""));
                // Every pair ends with an ampersand because the timestamp is always appended after
                // them.
                sb.Append("&");
            }

            if (DebugMode == true)
            {
                sb.Append("IsDebug=true&");
            }

            //Sets the Server Language;
            if (NorroNexGameManager.LanguageSetting == LanguageSetting.English)
            {
                sb.Append("Language=en-US&");

            }
            else if (NorroNexGameManager.LanguageSetting == LanguageSetting.SimplifiedChinese)
            {
                sb.Append("Language=zh-CN&");
            }
            

            // Add timestamp.
            sb.Append("_=");
            // UTC ticks make each built URL differ, so identical commands produce distinct query
            // strings.
            sb.Append(DateTime.UtcNow.Ticks.ToString());

            return sb.ToString();
        }

        protected void RequestCallback(IAsyncResult asynchronousResult)
        {
            // Stays null on success; EndRequest gets a non-null result only when an exception was
            // caught.
            AsyncProcessResult result = null;
            HttpWebResponse response = null;
            Stream stream = null;
            
            // Stays empty when the state is not an HttpWebRequest, when no HttpWebResponse comes
            // back, or when any exception is thrown.
            string responseString = "";

            try
            {

                HttpWebRequest request = asynchronousResult.AsyncState as HttpWebRequest;
                if (request != null)
                {
                    response = request.EndGetResponse(asynchronousResult) as HttpWebResponse;
                    if (response != null)
                    {
                        stream = response.GetResponseStream();

                        StreamReader reader = new StreamReader(stream);
                        responseString = reader.ReadToEnd();
                    }
                }
            }
            catch (WebException webEx)
            {

                // WebException must be caught before Exception; when the server answered with an
                // HTTP error, the raw status, such as 404, becomes the error code instead of a
                // table lookup.
                HttpWebResponse webResponse = webEx.Response as HttpWebResponse;
                if (webResponse != null)
                {

                    HttpStatusCode StatusCode = webResponse.StatusCode;
                    result = new AsyncProcessResult();
                    result.ErrorCode = (int)StatusCode;
                    result.ErrorMessage = webEx.Message;
                    result.InnerException = webEx;
                }
                else
                {
                    // A WebException with no HTTP response, such as a connection failure, maps to
                    // the table entry for NE_RESPONSE_ERROR.
                    result = ErrorHandler.MakeErrorResult((int)Errors.NE_RESPONSE_ERROR);

                }
            }
            catch (Exception ex)
            {
                // The generic entry keeps its code while its message is replaced by the
                // exception's own text.
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                if (result != null)
                {
                    result.ErrorMessage = ex.Message;
                    result.InnerException = ex;
                }

            }
            finally
            {
                // Closed in finally, so both are released on success and on failure before
                // EndRequest runs.
                if (response != null) {  response.Close(); }
                if (stream != null)   { stream.Close(); }
            }

            // Runs after cleanup for both outcomes and passes the body and the result together.
            EndRequest(result, responseString);
        }
    }
}
