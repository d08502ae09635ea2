/*
 * Builds a signed request URL and starts an asynchronous HTTP GET for the current command, handing
 * the reply to the RequestCallback inherited from RESTTransport. BuildURL appends the escaped
 * parameters, debug flag, language and a tick timestamp to the query. It records the same pairs
 * unescaped in a dictionary, signs that dictionary with AES and appends the result as the final
 * sign pair. The request object is created once and kept in this class's own field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using ElviRix.Features;

namespace ElviRix.Service
{
    class CryptographicTransport : RESTTransport
    {
        HttpWebRequest request;
        public CryptographicTransport(NorroNexService service)
            : base(service)
        {
        }

        /// <summary>
        /// Does not call base.BeginRequest; the request object is passed as the state that the
        /// inherited RequestCallback reads back.
        /// </summary>
        public override void BeginRequest()
        {
            CreateHttpWebRequest();
            request.BeginGetResponse(RequestCallback, request);
        }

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
            // Holds the unescaped pairs that are signed; Add throws on a duplicate key, so a
            // parameter named IsDebug, Language or _, or one null key next to one empty key, makes
            // the build fail.
            Dictionary<string, string> ActivePrarameters = new Dictionary<string, string>();
            StringBuilder sb = new StringBuilder();

            sb.Append(IsSecureTransport ? "https://" : "http://");

            sb.Append(DomainName);

            // The port is written only for https; plain http falls back to the scheme's default
            // port.
            if (IsSecureTransport == true)
            {
                sb.Append(":" + APIPort);
            }

            sb.Append("/");
            sb.Append("method/");
            sb.Append(Command);

            sb.Append("?");

            foreach (var item in Parameters)
            {
                sb.Append(Uri.EscapeDataString(item.Key ?? ""));
                sb.Append("=");
                sb.Append(Uri.EscapeDataString(item.Value ?? ""));
                sb.Append("&");
                ActivePrarameters.Add(item.Key ?? "", item.Value ?? "");
            }


            if (DebugMode == true)
            {
                sb.Append("IsDebug=true&");
                ActivePrarameters.Add("IsDebug", "true");
            }

            //Sets the Server Language;
            if (NorroNexGameManager.LanguageSetting == LanguageSetting.English)
            {
                sb.Append("Language=en-US&");
                ActivePrarameters.Add("Language", "en-US");
            }
            else if(NorroNexGameManager.LanguageSetting == LanguageSetting.SimplifiedChinese)
            {
                sb.Append("Language=zh-CN&");
                ActivePrarameters.Add("Language", "zh-CN");
            }
            
            

            // Add timestamp.
            var timestampValue = DateTime.UtcNow.Ticks.ToString();
            // The same tick string goes into both the URL and the dictionary, so the signed text
            // matches the query.
            sb.AppendFormat("_={0}&",timestampValue);
            ActivePrarameters.Add("_", timestampValue);

         
            // Add Signature
            String Plaintext = AesEncryption.GetPlainString(ActivePrarameters);
            // The key is the 8-character UTC date followed by the first 8 characters of the
            // session secret, 16 characters in all; Substring throws if the secret is shorter than
            // 8.
            String key = DateTime.UtcNow.ToString("yyyyMMdd") + NorroNexGameManager.CurrentSession.SecretKey.Substring(0, 8);

            var sign=AesEncryption.EncryptAES(Plaintext, key);
            // sign is appended last with no trailing ampersand, which closes the query that every
            // earlier pair left open.
            sb.AppendFormat("sign={0}", sign);
            return sb.ToString();
        }

       
    }
}
