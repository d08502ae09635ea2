using System;
using System.Xml.Linq;

namespace ElviRix.Service
{
    /// <summary>
    /// Support Server API to Get time in there server
    /// </summary>
    public class TimeService : NorroNexService
    {
        /// <summary>
        /// A TimeService can only be created by its parent service in the same assembly
        /// </summary>
        protected internal TimeService()
        {
            this.RegisterCommand("Tools.UtcNow", new ParseResultCommand(ParseGetUtc));
        }

        /// <summary>
        /// Synchronize with the servers's datetime, acutally calls the Tools.UtcNow API, and get
        /// the returned UTC time and return back. 
        /// </summary>
        /// <param name="timeSync"></param>
        /// <param name="eventHandler"></param>
        public void GetUtcTime(Features.TimeSynchronization timeSync, Features.AsyncEventHandler eventHandler)
        {
            if (timeSync == null)
                throw new ArgumentNullException("timeSync");

            NorroNexTransport Transport = NorroNexTransport.Create(this);
            Transport.Sender = timeSync;
            Transport.Command = "Tools.UtcNow";
            Transport.ProcessCompleted += eventHandler;

            Transport.BeginRequest();
        }

        private Features.AsyncProcessResult ParseGetUtc(NorroNexTransport Transport, object Target)
        {
            Features.AsyncProcessResult Result = new Features.AsyncProcessResult();
            string outline = Target as string;
            if (outline == null)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.NoResultReturned); // There is no result returned
            }
            else
            {
                Features.TimeSynchronization syncTime = Transport.Sender as Features.TimeSynchronization;
                if (syncTime == null)
                {
                    Result = ErrorHandler.MakeErrorResult(ErrorCode.SenderNotFound); // Can not find time synchronization object
                }
                else
                {
                    try
                    {
                        XElement recvDoc = XElement.Parse(outline);
                        if (recvDoc.Name == "Error")
                        {
                            ErrorHandle(Result, recvDoc);
                        }
                        else
                        {
                            DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(recvDoc.Value), DateTimeKind.Utc);
                            syncTime.UTCTime = new DateTime(dt.Ticks, DateTimeKind.Utc); // Must use UTC time
                        }
                    }
                    catch (System.Xml.XmlException e) // Error packets from network
                    {
                        Result = ErrorHandler.MakeErrorResult(ErrorCode.XmlParseError);
                        Result.ErrorMessage = e.Message;
                        Result.InnerException = e;
                    }
                    catch (Exception e)
                    {
                        Result = ErrorHandler.MakeErrorResult(ErrorCode.UnknownError);
                        Result.ErrorMessage = e.Message;
                        Result.InnerException = e;
                    }
                }
            }

            return Result;
        }
    }
}
