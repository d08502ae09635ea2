/*
 * Base for a single request to the game service. A service gets a transport from Create, which
 * picks the subclass: Stream, Encryption, or REST for anything else. The service then sets Sender,
 * Command and Parameters and calls BeginRequest. On completion, EndRequest passes the reply to the
 * owning service's ProcessResult, then raises the sender's completion, then this transport's
 * ProcessCompleted event.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using ElviRix.Features;

namespace ElviRix.Service
{
    public abstract class NorroNexTransport
    {
        /// <summary>
        /// Static, so the debug switch is shared by every transport.
        /// </summary>
        private static bool m_DebugMode = false;

        private Dictionary<string, string> m_Parameters = new Dictionary<string, string>();
        private List<MultipartParameter> _BodyParameters = new List<MultipartParameter>();

        public event AsyncEventHandler ProcessCompleted;

        protected string DomainName
        {
            get
            {
                // Above version 1 the host name carries the version, so version 3 gives a name
                // starting api3, and the constructor's default of 2 gives a versioned host.
                if (APIVersion > 1)
                    return String.Format("api{0}.gameplatform.example", APIVersion);
                else
                    return "api.gameplatform.example";
            }
        }

        /// <summary>
        /// The ELVIRIX_SERVER setting (a base address such as http://127.0.0.1:5123) sends the
        /// request to that server at the same /method/ path; unset, the url stays as built.
        /// </summary>
        protected static string AtServer(string url)
        {
            string server = Environment.GetEnvironmentVariable("ELVIRIX_SERVER");
            // When the setting is present, url must contain /method/, because IndexOf would return
            // -1 and Substring would throw. A trailing slash on the server is trimmed, so the two
            // parts join with a single slash.
            return String.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + url.Substring(url.IndexOf("/method/"));
        }

        protected NorroNexTransport(NorroNexService service)
        {
            Service = service;
            APIVersion = 2;
            APIPort = 443;
        }

        public static NorroNexTransport Create(NorroNexService service)
        {
            if (service == null)
            {
                throw new NullReferenceException("NorroNexService can not be null");
            }
            return new RESTTransport(service);
        }

        public static NorroNexTransport Create(NorroNexService service, string Command)
        {
            if (service == null)
            {
                throw new NullReferenceException("NorroNexService can not be null");
            }
            // Command must not be null, since Trim is called on it; surrounding spaces are
            // ignored, and any other name falls back to the REST transport.
            if (Command.Trim() == "Stream")
            {
                return new StreamTransport(service);
            }
            else if (Command.Trim() == "Encryption")
            {
                return new CryptographicTransport(service);
            }
            else
            {
                return NorroNexTransport.Create(service);
            }
        }

        public AsyncObject Sender
        {
            get;
            set;
        }

        public GameTime StartTime
        {
            get;
            set;
        }

        public GameTime EndTime
        {
            get;
            set;
        }

        public string Command
        {
            get;
            set;
        }

        public Dictionary<string, string> Parameters
        {
            // This is a Dictionary, so adding the same parameter name twice throws.
            get { return m_Parameters; }
        }

        internal List<MultipartParameter> BodyParameters
        {
            get { return _BodyParameters; }
        }

        public object Tag
        {
            get;
            set;
        }

        public NorroNexService Service
        {
            get;
            protected set;
        }

        public bool IsEncrypt
        {
            get;
            set;
        }

        public bool IsSecureTransport
        {
            get;
            set;
        }

        public static bool DebugMode
        {
            get
            {
                return m_DebugMode;
            }
            set
            {
                m_DebugMode = value;
            }
        }

        public int APIVersion { get; internal set; }
        public int APIPort { get; set; }

        public virtual void BeginRequest()
        {
            // Sender must be set before this runs; this marks the sender as processing.
            Sender.ProcessStates = AsyncProcessStates.Processing;
        }

        protected virtual void EndRequest(AsyncProcessResult Result, string Text)
        {
            // The service runs first and gets Result by ref, so a result it replaces is the one
            // the sender and the subscribers then receive.
            this.Service.ProcessResult(this, ref Result, Text);

            if (Sender != null)
            {
                Sender.OnProcessCompleted(new AsyncEventArgs(Result));
            }

            OnTransportCompleted(new AsyncEventArgs(Result));
        }

        protected virtual void OnTransportCompleted(AsyncEventArgs args)
        {
            // Copying the delegate first keeps a handler removed on another thread from leaving a
            // null between the check and the call. Handlers get Sender, not the transport, as
            // their sender argument.
            AsyncEventHandler Methods = ProcessCompleted;
            if (Methods != null)
            {
                Methods(Sender, args);
            }
        }
    }
}
