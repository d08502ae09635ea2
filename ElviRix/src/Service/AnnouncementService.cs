/*
 * Requests the announcement list for a game session and parses the XML reply into AnnouncementItem
 * objects on the requesting Announcement. GetList sends Announcement.GetList with the session ID
 * over a plain, unencrypted transport. The constructor ties that command to ParseXMLGetList, which
 * fills announcement.List while holding a lock on the announcement.
 */
using System;
using System.Collections.Generic;
using ElviRix.Features;
using System.Xml;
using System.IO;

namespace ElviRix.Service
{
    public class AnnouncementService : NorroNexService
    {
        protected internal AnnouncementService()
            : base()
        {
            RegisterCommand("Announcement.GetList", new ParseResultCommand(ParseXMLGetList));
        }

        public void GetList(Announcement announcement, AsyncEventHandler EventHandler)
        {
            NorroNexTransport Transport = NorroNexTransport.Create(this);
            Transport.Sender = announcement;
            Transport.Command = "Announcement.GetList";

            // Session must be set on the announcement; only its ID is sent.
            Transport.Parameters.Add("Game_Session", announcement.Session.ID);
            if (EventHandler != null)
            {
                Transport.ProcessCompleted += EventHandler;
            }
            Transport.IsSecureTransport = false;
            Transport.IsEncrypt = false;
            Transport.BeginRequest();
        }

        /// <summary>
        /// Streams Item elements into announcement.List, which then holds this reply's items only.
        /// </summary>
        private AsyncProcessResult ParseXMLGetList(NorroNexTransport Transport, Object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();

            string data = Target as string;
            if (data == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Service_StreamNotFound);
                return result;
            }

            Announcement announcement = Transport.Sender as Announcement;
            if (announcement == null)
            {
                result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_SenderNotAnnouncement);
                return result;
            }

            // The whole clear-and-fill runs under a lock on the announcement, so other code that
            // locks it never sees a half-built list.
            lock (announcement)
            {
                announcement.List.Clear();
                StringReader SR = new StringReader(data);
                XmlReader Reader = XmlReader.Create(SR);

                AnnouncementItem item = null;
                try
                {
                    result.Tag = false;
                    while (Reader.Read())
                    {
                        if (Reader.NodeType == XmlNodeType.Element)
                        {
                            // An Error element stops reading; items completed before it stay in
                            // the list.
                            if (Reader.Name == "Error")
                            {
                                ErrorHandle(result, Reader);
                                break;
                            }

                            // The Announcement and Items wrappers carry no data and are stepped
                            // over.
                            if (Reader.Name == "Announcement" || Reader.Name == "Items")
                            {
                                continue;
                            }

                            // Each Item start begins a new item. A field element seen before any
                            // Item start hits a null item and ends as a general error.
                            if (Reader.Name == "Item")
                            {
                                item = new AnnouncementItem();
                            }
                            else if (Reader.Name == "ID")
                            {
                                // ReadStartElement moves onto the element's text, and
                                // ReadContentAsString reads it, leaving the reader on the closing
                                // tag that the loop then passes over. Every field below uses the
                                // same two steps.
                                Reader.ReadStartElement();
                                item.ID = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "Publisher")
                            {
                                Reader.ReadStartElement();
                                item.Publisher = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "PublisherName")
                            {
                                Reader.ReadStartElement();
                                item.PublisherName = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "Title")
                            {
                                Reader.ReadStartElement();
                                item.Title = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "Text")
                            {
                                Reader.ReadStartElement();
                                item.Text = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "Type")
                            {
                                Reader.ReadStartElement();
                                item.Type = Reader.ReadContentAsString();
                            }
                            else if (Reader.Name == "Level")
                            {
                                Reader.ReadStartElement();
                                // Level must be an integer; other text throws and is reported
                                // through one of the handlers below.
                                item.Level = Reader.ReadContentAsInt();
                            }
                        }
                        else if (Reader.NodeType == XmlNodeType.EndElement)
                        {
                            // An item joins the list only at its closing tag, so an item cut off
                            // by an error is dropped while earlier ones remain.
                            if (Reader.Name == "Item")
                            {
                                if (item != null)
                                {
                                    announcement.List.Add(item);
                                    item = null;
                                }
                            }
                        }
                    }
                }
                catch (System.Xml.XmlException XmlError)
                {
                    // Both failures replace the result but do not undo the items already added.
                    result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_XmlError);
                    result.ErrorMessage = XmlError.Message;
                    result.InnerException = XmlError;
                }
                catch (Exception err)
                {
                    result = ErrorHandler.MakeErrorResult(ErrorHandler.Process_GeneralError);
                    result.ErrorMessage = err.Message;
                    result.InnerException = err;
                }
            }

            return result;
        }
    }
}
