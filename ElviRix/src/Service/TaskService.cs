/*
 * Requests a player's activated and finalized task lists from the server and turns the XML replies
 * into TaskItem lists stored on a Features.Task object. Each request method builds a
 * NorroNexTransport carrying the command name, the current player's ticket and the paging values
 * from the Task, then starts it asynchronously. The constructor registers a parse method under
 * each command name, and that parse method reads the reply text, sets the Task's CanNext flag and
 * replaces the matching internal list under a lock. Failures inside parsing are turned into an
 * AsyncProcessResult error instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElviRix.Service
{
    /// <summary>
    /// Derives from NorroNexService, which supplies the RegisterCommand and ErrorHandle methods
    /// used below.
    /// </summary>
    public class TaskService : NorroNexService
    {
        /// <summary>
        /// A TaskService can only be created by its parent service in the same assembly
        /// </summary>
        protected internal TaskService ()
        {
            // Each key is the same string the matching request method puts in Command; keep both
            // in step when renaming.
            this.RegisterCommand("Task.GetActivatedList", new ParseResultCommand(this.ParseGetActivatedList));
            this.RegisterCommand("Task.GetFinalizedList", new ParseResultCommand(this.ParseGetFinalizedList));
        }

        /// <summary>
        /// Needs a current session with a logged-on player, since the ticket is read from
        /// NorroNexGameManager.CurrentSession.CurrentPlayer without null checks; a null task throws
        /// ArgumentNullException before any request is built.
        /// </summary>
        public void GetActivatedList(Features.Task task, Features.AsyncEventHandler handler)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            NorroNexTransport xmlDoc = NorroNexTransport.Create(this);
            var playerTicket = NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket;
            xmlDoc.Sender = task;
            // The ticket goes into both the request parameters and Tag; the parser copies Tag onto
            // its result object.
            xmlDoc.Tag = playerTicket;
            xmlDoc.Command = "Task.GetActivatedList";
            xmlDoc.Parameters.Add("Player_Ticket", playerTicket);
            xmlDoc.Parameters.Add("IncludeGameTask", "True");
            // Offset and Size are read from the Task at call time, so set them before calling to
            // ask for a different range; for example Offset 20 and Size 10 are sent as the strings
            // 20 and 10.
            xmlDoc.Parameters.Add("Offset", task.Offset.ToString());
            xmlDoc.Parameters.Add("Size", task.Size.ToString());

            // With a null handler the request is still sent and the parser still updates the Task;
            // only the completion notification goes unobserved.
            if (handler != null)
                xmlDoc.ProcessCompleted += handler;
            xmlDoc.BeginRequest();
        }

        /// <summary>
        /// Same as GetActivatedList except for the command name; the reply ends up in the Task's
        /// finished list instead.
        /// </summary>
        public void GetFinalizedList(Features.Task task, Features.AsyncEventHandler handler)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            NorroNexTransport xmlDoc = NorroNexTransport.Create(this);
            var playerTicket = NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket;
            xmlDoc.Sender = task;
            xmlDoc.Tag = playerTicket;
            xmlDoc.Command = "Task.GetFinalizedList";
            xmlDoc.Parameters.Add("Player_Ticket", playerTicket);
            xmlDoc.Parameters.Add("IncludeGameTask", "True");
            xmlDoc.Parameters.Add("Offset", task.Offset.ToString());
            xmlDoc.Parameters.Add("Size", task.Size.ToString());

            if (handler != null)
                xmlDoc.ProcessCompleted += handler;
            xmlDoc.BeginRequest();
        }

        private Features.AsyncProcessResult ParseGetActivatedList(NorroNexTransport Transport, object Target)
        {
            // Result starts as a default AsyncProcessResult; each error path below replaces it
            // with a fresh object from ErrorHandler.MakeErrorResult.
            Features.AsyncProcessResult Result = new Features.AsyncProcessResult();
            // Target is the raw reply text; anything that is not a string, including null, gives
            // NoResultReturned.
            string outline = Target as string;

            if (outline == null)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.NoResultReturned); // There is no Tasks returned
                return Result;
            }

            // The Task to fill is the Sender set by GetActivatedList; a missing or differently
            // typed sender gives TaskNotFound.
            Features.Task task = Transport.Sender as Features.Task;
            Result.Tag = Transport.Tag;

            if (task == null)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.TaskNotFound); // Can not find tasks object
                return Result;
            }
            try
            {
                XElement recvDoc = XElement.Parse(outline);

                // A root element named Error is a server error reply; ErrorHandle fills the same
                // Result object, so the Tag set above is kept and the task lists are left
                // unchanged.
                if (recvDoc.Name == "Error")
                {
                    ErrorHandle(Result, recvDoc);
                    return Result; // Return any error 
                }

                // IsHaveData must be a boolean string such as True or false; any other value
                // throws FormatException, and a missing attribute throws NullReferenceException,
                // which ends up as UnknownError.
                task.CanNext = Convert.ToBoolean(recvDoc.Attribute("IsHaveData").Value);

                List<Features.TaskItem> t = new List<Features.TaskItem>();
                // Every attribute read here is required: a missing Tasks element or Task attribute
                // throws NullReferenceException, so the whole reply is rejected as UnknownError
                // and the previous list stays in place.
                foreach (var item in recvDoc.Element("Tasks").Elements("Task"))
                {
                    Features.TaskItem task_item = new Features.TaskItem();

                    task_item.Name = item.Attribute("Name").Value;
                    task_item.Title = item.Attribute("Title").Value;
                    task_item.Icon = item.Attribute("Icon").Value;
                    task_item.Description = item.Attribute("Description").Value;
                    task_item.MemberId = item.Attribute("MemberId").Value;
                    // Set the task State
                    var state = item.Attribute("Status").Value;
                    // An unrecognised Status value leaves State at TaskItem's default; note that
                    // Accomplished maps to TaskState.Finished.
                    switch (state)
                    {
                        case "Activated":
                            task_item.State = Features.TaskState.Activated;
                            break;
                        case "Tracking":
                            task_item.State = Features.TaskState.Tracking;
                            break;
                        case "Accomplished":
                            task_item.State = Features.TaskState.Finished;
                            break;
                        case "Abandoned":
                            task_item.State = Features.TaskState.Abandoned;
                            break;
                        case "Failed":
                            task_item.State = Features.TaskState.Failed;
                            break;
                        default:
                            break;
                    }
                    //Server returns UTC time, keep it as UTC
                    DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(item.Attribute("CreateTimeUtc").Value), DateTimeKind.Utc);
                    // Convert.ToDateTime above parses with the current culture and SpecifyKind
                    // only relabels the result, so a time read as 08:30 stays 08:30 marked Utc
                    // instead of being shifted by the local offset.
                    task_item.DateTime = new DateTime(dt.Ticks, DateTimeKind.Utc);// keep time
                    task_item.Progress = item.Attribute("ProgressString").Value;
                    // ClientUri is optional and Arguments is set only when it is present; the
                    // finalized-list parser does not read it at all.
                    var client_uri = item.Attribute("ClientUri");
                    if (client_uri != null)
                    {
                        task_item.Arguments = client_uri.Value;
                    }
                    t.Add(task_item);
                }

                // Items are collected in a local list first and swapped in under a lock, so code
                // locking the same list sees either the old or the complete new contents; an empty
                // Tasks element clears the list.
                lock (task.ActivatedTaskInternal)
                {
                    task.ActivatedTaskInternal.Clear();
                    task.ActivatedTaskInternal.AddRange(t);
                }
            }
            catch (System.Xml.XmlException e) // Error packets from network
            {
                // Catch order: XmlException for malformed reply text, FormatException for bad
                // boolean or date values, then anything else as UnknownError; each keeps the
                // exception and its message on the result.
                Result = ErrorHandler.MakeErrorResult(ErrorCode.XmlParseError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            catch (FormatException e)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.FormatError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            catch (Exception e)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.UnknownError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            return Result;
        }

        /// <summary>
        /// Mirror of ParseGetActivatedList for Task.GetFinalizedList, except that ClientUri is
        /// ignored and the items replace FinishedTaskInternal.
        /// </summary>
        private Features.AsyncProcessResult ParseGetFinalizedList(NorroNexTransport Transport, object Target)
        {
            Features.AsyncProcessResult Result = new Features.AsyncProcessResult();
            string outline = Target as string;

            if (outline == null)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.NoResultReturned); // There is no Tasks returned
                return Result;
            }

            Features.Task task = Transport.Sender as Features.Task;
            Result.Tag = Transport.Tag;

            if (task == null)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.TaskNotFound); // Can not find tasks object
                return Result;
            }
            try
            {
                XElement recvDoc = XElement.Parse(outline);

                if (recvDoc.Name == "Error")
                {
                    ErrorHandle(Result, recvDoc);
                    return Result; // Return any error 
                }

                task.CanNext = Convert.ToBoolean(recvDoc.Attribute("IsHaveData").Value);

                List<Features.TaskItem> t = new List<Features.TaskItem>();
                foreach (var item in recvDoc.Element("Tasks").Elements("Task"))
                {
                    Features.TaskItem task_item = new Features.TaskItem();

                    task_item.Name = item.Attribute("Name").Value;
                    task_item.Title = item.Attribute("Title").Value;
                    task_item.Icon = item.Attribute("Icon").Value;
                    task_item.Description = item.Attribute("Description").Value;
                    task_item.MemberId = item.Attribute("MemberId").Value;
                    // Set the task State
                    var state = item.Attribute("Status").Value;
                    switch (state)
                    {
                        case "Activated":
                            task_item.State = Features.TaskState.Activated;
                            break;
                        case "Tracking":
                            task_item.State = Features.TaskState.Tracking;
                            break;
                        case "Accomplished":
                            task_item.State = Features.TaskState.Finished;
                            break;
                        case "Abandoned":
                            task_item.State = Features.TaskState.Abandoned;
                            break;
                        case "Failed":
                            task_item.State = Features.TaskState.Failed;
                            break;
                        default:
                            break;
                    }
                    //Server returns UTC time, keep it as UTC
                    DateTime dt = DateTime.SpecifyKind(Convert.ToDateTime(item.Attribute("CreateTimeUtc").Value), DateTimeKind.Utc);
                    task_item.DateTime = new DateTime(dt.Ticks, DateTimeKind.Utc);// keep time
                    task_item.Progress = item.Attribute("ProgressString").Value;
                    t.Add(task_item);
                }

                // Locks the finished list rather than the activated one, so updates to the two
                // lists do not block each other.
                lock (task.FinishedTaskInternal)
                {
                    task.FinishedTaskInternal.Clear();
                    task.FinishedTaskInternal.AddRange(t);
                }
            }
            catch (System.Xml.XmlException e) // Error packets from network
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.XmlParseError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            catch (FormatException e)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.FormatError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            catch (Exception e)
            {
                Result = ErrorHandler.MakeErrorResult(ErrorCode.UnknownError);
                Result.ErrorMessage = e.Message;
                Result.InnerException = e;
            }
            return Result;
        }
    }
}
