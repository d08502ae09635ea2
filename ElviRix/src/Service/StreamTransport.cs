/*
 * Sends a request as a multipart/form-data POST and hands the reply to the base transport.
 * BeginRequest creates the HTTP request once; when there are body parameters, it sets POST with a
 * fresh boundary and opens the request stream. The callback writes each binary or string parameter
 * as its own part, then appends a Language part and the closing boundary. It then closes the
 * stream and asks for the response through RequestCallback. Any exception while writing ends the
 * request with a response error result.
 */
using System;
using System.Text;
using System.Net;
using System.Web;
using System.IO;
using ElviRix.Features;

namespace ElviRix.Service
{
    public class StreamTransport : RESTTransport
    {
        /// <summary>
        /// HttpWebRequest object will be used to send http request and recieve data
        /// </summary>
        private HttpWebRequest request;

        /// <summary>
        /// Set by BeginRequest and read by the stream callback; both must use the same value for
        /// the parts to be split correctly.
        /// </summary>
        private string _Boundary = string.Empty;

        internal StreamTransport(NorroNexService service)
            : base(service)
        {
        }

        /// <summary>
        /// begins asynchronous request
        /// </summary>
        public override void BeginRequest()
        {
            CreateHttpWebRequest();
            if (BodyParameters.Count > 0)
            {
                request.Method = "POST";
                // The tick count makes the boundary differ from one request to the next: a run of
                // dashes followed by a long digit string.
                _Boundary = "-------------" + DateTime.UtcNow.Ticks.ToString();
                request.ContentType = "multipart/form-data; boundary=" + _Boundary;
                request.BeginGetRequestStream(BeginGetRequestStreamCallback, request);
            }
        }

        /// <summary>
        /// set http request info, and then recieve data from norronex server
        /// </summary>
        /// <param name="asyncResult"></param>
        private void BeginGetRequestStreamCallback(IAsyncResult asyncResult)
        {
            try
            {
                // Takes the request from AsyncState, which is the object BeginRequest passed in.
                HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
                // Each part starts with CRLF and a "--boundary" line, and the body ends with CRLF
                // and "--boundary--". For example, a string part memberId with value "a b" and
                // UrlEncode set is written as CRLF, the boundary line, the Content-Disposition
                // line, a blank line, then "a+b".
                string lineStart = "--" + _Boundary + "\r\n";
                string lineEnd = "\r\n--" + _Boundary + "--";
                Stream rs = request.EndGetRequestStream(asyncResult);

                StringBuilder buffer = new StringBuilder();
                int i = 0;
                for (; i < this.BodyParameters.Count; i++)
                {
                    buffer.Clear();
                    BinaryParameter farameterBinary = this.BodyParameters[i] as BinaryParameter;
                    if (farameterBinary != null)
                    {
                        buffer.Append("\r\n");
                        buffer.Append(lineStart);
                        buffer.AppendFormat("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\n\r\n", farameterBinary.Name, farameterBinary.FileName);
                        byte[] itemByte = System.Text.Encoding.UTF8.GetBytes(buffer.ToString());
                        rs.Write(itemByte, 0, itemByte.Length);
                        // The binary data is written raw after its UTF-8 header; no Content-Type
                        // line is added for the file.
                        rs.Write(farameterBinary.Value, 0, farameterBinary.Value.Length);
                        continue;
                    }

                    // A parameter that is neither binary nor string produces no part.
                    StringParameter parameter = this.BodyParameters[i] as StringParameter;
                    if (parameter != null)
                    {
                        buffer.Append("\r\n");
                        buffer.Append(lineStart);
                        buffer.AppendFormat("Content-Disposition: form-data; name=\"{0}\"\r\n\r\n", parameter.Name);
                        buffer.Append(parameter.UrlEncode ? HttpUtility.UrlEncode(parameter.Value) : parameter.Value);
                        byte[] itemByte = System.Text.Encoding.UTF8.GetBytes(buffer.ToString());
                        rs.Write(itemByte, 0, itemByte.Length);
                    }
                }

                buffer.Clear();
                buffer.Append("\r\n");
                buffer.Append(lineStart);
                buffer.Append("Content-Disposition: form-data; name=\"Language\"\r\n\r\n");

                // Any setting other than English or SimplifiedChinese sends the Language part with
                // an empty value.
                if (NorroNexGameManager.LanguageSetting == LanguageSetting.English)
                    buffer.Append(HttpUtility.UrlEncode("en-US"));
                else if(NorroNexGameManager.LanguageSetting == LanguageSetting.SimplifiedChinese)
                    buffer.Append(HttpUtility.UrlEncode("zh-CN"));

                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(buffer.ToString());
                rs.Write(bytes, 0, bytes.Length);

                byte[] footyByte = System.Text.Encoding.UTF8.GetBytes(lineEnd);
                rs.Write(footyByte, 0, footyByte.Length);

                rs.Close();
                request.BeginGetResponse(RequestCallback, request);
            }
            catch
            {
                // Any exception, from opening the stream to starting the response, ends the
                // transport with a response error and empty text.
                AsyncProcessResult result = ErrorHandler.MakeErrorResult((int)Errors.NE_RESPONSE_ERROR);
                EndRequest(result, "");
            }
        }

        /// <summary>
        /// create http web request ,request url is built from transport infomation
        /// </summary>
        private void CreateHttpWebRequest()
        {
            // The request is built once per transport, and later calls reuse it.
            if (request != null)
                return;

            string url = AtServer(BuildURL());
            request = WebRequest.Create(url) as HttpWebRequest;

            if (request == null)
                throw new Exception("Http Web Request create failed.");
        }

        /// <summary>
        /// Build Http Request Url
        /// </summary>
        /// <returns></returns>
        private string BuildURL()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("https://");

            builder.Append(DomainName);
            builder.Append(":443");
            builder.Append("/");
            builder.Append("method/");
            builder.Append(Command);

            return builder.ToString();
        }
    }
}
