/*
 * Sends a byte array to a URL as the body of an HTTP POST and reports the outcome through one
 * AsyncEventHandler. UploadPhoto stores the handler and the bytes in instance fields, then starts
 * getting the request stream; GetRequestStreamCallback writes the bytes and starts getting the
 * response, and GetResponseCallback reads the reply and calls the handler. Because those fields
 * are shared, one instance handles one upload at a time: a second call overwrites the bytes and
 * handler the callbacks read.
 */
using System;
using System.IO;
using System.Net;
using ElviRix.Features;

namespace ElviRix.Service
{
    /// <summary>
    /// Uploads photo data to the server
    /// </summary>
    class UploadPhotoManager
    {
        /// <summary>
        /// Set only when UploadPhoto receives a non-null handler, so passing null keeps the handler
        /// from an earlier call on this instance.
        /// </summary>
        private AsyncEventHandler UploadPhotoCompleted;

        /// <summary>
        /// Bytes to send, read later by the request-stream callback.
        /// </summary>
        private byte[] SelectBytes;

        public UploadPhotoManager()
        {
        }

        /// <summary>
        /// Upload a photo using Http request 
        /// </summary>
        /// <param name="UploadUrl">the http upload url</param>
        /// <param name="datas">the photo data to upload</param>
        /// <param name="EventHandler">called when the upload completes</param>
        public void UploadPhoto(string UploadUrl, byte[] datas, AsyncEventHandler EventHandler)
        {
            // A URL made only of spaces counts as missing; the check throws NullReferenceException
            // rather than an argument exception.
            if (UploadUrl == null || UploadUrl.Trim() == "" || datas == null)
                throw new NullReferenceException();

            if (EventHandler != null)
            {
                UploadPhotoCompleted = EventHandler;
            }
            SelectBytes = datas;
            // WebRequest.Create returns a non-HTTP request for schemes such as ftp or file, which
            // the cast turns into null and reports as CreateRequestFailed; a malformed URL makes
            // Create throw, and that is not caught here.
            HttpWebRequest httpRequest = WebRequest.Create(UploadUrl) as HttpWebRequest;
            if (httpRequest != null)
            {
                httpRequest.Method = "POST";
                // The request object is passed as the async state so the callback can recover it.
                httpRequest.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), httpRequest);
            }
            else
            {
                if (UploadPhotoCompleted != null)
                    UploadPhotoCompleted.Invoke(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCode.CreateRequestFailed)));
            }
        }

        private void GetRequestStreamCallback(IAsyncResult asynchronousResult){
            //catch the error
            try{
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                Stream requestStream = request.EndGetRequestStream(asynchronousResult);

                if (requestStream != null && SelectBytes != null)
                {
                    requestStream.Write(SelectBytes, 0, SelectBytes.Length);
                }
                else if(UploadPhotoCompleted != null){
                    UploadPhotoCompleted.Invoke(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCode.RequestStreamFailed)));
                }
                requestStream.Close();
                request.BeginGetResponse(new AsyncCallback(GetResponseCallback), request);
            }
            catch(WebException e){

                AsyncProcessResult result = null;
                HttpWebResponse httpResponse = e.Response as HttpWebResponse;
                if (httpResponse != null)
                {
                    // The HTTP status becomes the error code directly, so a 404 reply gives
                    // ErrorCode 404 along with the exception message.
                    HttpStatusCode skStatus = httpResponse.StatusCode;
                    result = new AsyncProcessResult();
                    result.ErrorCode = (int)skStatus;
                    result.ErrorMessage = e.Message;
                    result.InnerException = e;
                }
                else
                {
                    // A WebException with no HTTP response, such as a connection failure, is
                    // reported as NorroNexError.
                    result = ErrorHandler.MakeErrorResult(ErrorCode.NorroNexError);
                }
                if (UploadPhotoCompleted != null)
                {
                    UploadPhotoCompleted.Invoke(this, new AsyncEventArgs(result));
                }
            }
            catch (Exception)
            {
                if (UploadPhotoCompleted != null)
                {
                    UploadPhotoCompleted.Invoke(this, new AsyncEventArgs(ErrorHandler.MakeErrorResult(ErrorCode.UnknownError)));
                }
            }
            
        }

        private void GetResponseCallback(IAsyncResult asynchronousResult) {
            AsyncProcessResult result = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)asynchronousResult.AsyncState;
                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                Stream streamResponse = response.GetResponseStream();
                var streamRead = new StreamReader(streamResponse);
                var responseString = streamRead.ReadToEnd();
                // Success means the body is exactly Success; case and trailing whitespace count,
                // so Success followed by a newline is reported as UploadFailed.
                if (responseString == "Success")
                {
                    result = AsyncProcessResult.SuccessResult;
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult(ErrorCode.UploadFailed); 
                }
                
                streamResponse.Close();
                streamRead.Close();
                response.Close();
            }
            catch (System.Net.WebException e)
            {
                HttpWebResponse httpResponse = e.Response as HttpWebResponse;
                if (httpResponse != null)
                {
                    HttpStatusCode skStatus = httpResponse.StatusCode;
                    result = new AsyncProcessResult();
                    result.ErrorCode = (int)skStatus;
                    result.ErrorMessage = e.Message;
                    result.InnerException = e;
                }
                else
                {
                    result = ErrorHandler.MakeErrorResult(ErrorCode.NorroNexError);
                }
                
            }
            catch (Exception)
            {
                result = ErrorHandler.MakeErrorResult(ErrorCode.UnknownError);
            }
            // Each path above leaves one result, so the handler is called once per response with
            // success, an HTTP status code, NorroNexError, UploadFailed or UnknownError.
            if (UploadPhotoCompleted != null)
            {
                UploadPhotoCompleted.Invoke(this, new AsyncEventArgs(result));
            }
        }
    }
}
