/*
 * Sends notification list and reset requests for the current session's player, then turns the XML
 * replies into results and model updates. The constructor pairs each command name with a parser.
 * GetList and Reset set those same names on a new transport, attach the target object as Sender
 * and start the request. Each parser checks the reply text and the Sender type, passes an Error
 * root to ErrorHandle, and otherwise reads the payload. Parse faults never escape: XML, format and
 * other exceptions become error results that carry the message and the exception.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

using ElviRix.Features;

namespace ElviRix.Service
{
    public class NotificationService : NorroNexService
    {
        /// <summary>
        /// These command strings must match the ones set in GetList and Reset, because they link
        /// each reply to ParseNotifyList or ParseNotifyReset.
        /// </summary>
        protected internal NotificationService()
        {
			this.RegisterCommand("Notify.List", this.ParseNotifyList);
			this.RegisterCommand("Notify.Reset", this.ParseNotifyReset);
        }

		/// <summary>
		/// Requests the player's notifications; a successful reply replaces the contents of
		/// notification.ListInternal. The handler is optional and is attached before the request
		/// starts.
		/// </summary>
		public void GetList(Notification notification, AsyncEventHandler handler)
		{
			if (notification == null)
			{
				throw new ArgumentNullException("notification");
			}
			NorroNexTransport transport = NorroNexTransport.Create(this);
			// The ticket is read once and used both as the request parameter and as the transport
			// Tag, which ParseNotifyList copies onto its result.
			string ticket = NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket;
			transport.Sender = notification;
			transport.Tag = ticket;
			transport.Command = "Notify.List";
			transport.Parameters.Add("Player_Ticket", ticket);			
			if (handler != null)
			{
				transport.ProcessCompleted += handler;
			}
			transport.BeginRequest();
		}

		public void Reset(NotificationItem item, AsyncEventHandler handler)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			NorroNexTransport transport = NorroNexTransport.Create(this);
			// The item becomes Sender so ParseNotifyReset can check its type, and its Id is sent
			// as NotificationId.
			transport.Sender = item;
			transport.Command = "Notify.Reset";
			transport.Parameters.Add("Player_Ticket", NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket);
			transport.Parameters.Add("NotificationId", item.Id);
			if (handler != null)
			{
				transport.ProcessCompleted += handler;
			}
			transport.BeginRequest();
		}

        /// <summary>
        /// Target must be the reply text and Sender the Notification passed to GetList. If either
        /// is missing, an error result is returned at once without parsing.
        /// </summary>
        private AsyncProcessResult ParseNotifyList(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string data = Target as string;
            if (data == null)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return result;
            }
			Notification notification = Transport.Sender as Notification;
            result.Tag = Transport.Tag;
			if (notification == null)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_SENDER_EXCEPTION_ERROR);
				return result;
			}

            try
            {
                XElement xml = XElement.Parse(data);
                if (xml.Name == "Error")
                {
                    this.ErrorHandle(result, xml);
                }
                else
                {
					List<NotificationItem> newItems = new List<NotificationItem>();
					// Items and Item elements are required, and Identity supplies Id from its text
					// and Name and MemberId from its attributes. A missing required element or
					// attribute throws NullReferenceException, which is caught below as
					// E_EXCEPTION_ERROR.
					foreach (XElement xitem in xml.Element("Items").Elements("Item"))
					{
						NotificationItem item = new NotificationItem();
						XElement xitemIdentity = xitem.Element("Identity");
						item.Id = xitemIdentity.Value;
						item.Name = xitemIdentity.Attribute("Name").Value;
						item.MemberId = xitemIdentity.Attribute("MemberId").Value;
						item.Title = xitem.Element("Title").Value;
						item.Arguments = xitem.Element("ClientUri").Value;
						// Status text is matched to a NotificationState member name, ignoring
						// case. An unknown name throws ArgumentException, which also lands in the
						// general catch.
						item.State = (NotificationState)Enum.Parse(typeof(NotificationState), xitem.Element("Status").Value, true);
						item.Data = xitem.Element("Data").Value;
						item.Tag = xitem.Element("Tag").Value;
						// Popup is optional, but when present it needs a Subject attribute, a
						// DetailMessage and a ShowcaseImages element, whose Image texts are kept
						// in document order.
						XElement xpopup = xitem.Element("Popup");
						if (xpopup != null)
						{
							NotificationPopup popup = new NotificationPopup();
							popup.Title = xpopup.Attribute("Subject").Value;
							popup.Notification = xpopup.Element("DetailMessage").Value;
							List<string> images = new List<string>();
							foreach (var i in xpopup.Element("ShowcaseImages").Elements("Image"))
							{
								images.Add(i.Value);
							}
							popup.ImagesInternal.AddRange(images);
							item.Popup = popup;
						}

						newItems.Add(item);
					}
					// Items are collected first and swapped in under a lock on the list. A reply
					// that fails partway therefore leaves the old list untouched, and readers that
					// lock the same list never see it half filled.
					lock (notification.ListInternal)
					{
						notification.ListInternal.Clear();
						notification.ListInternal.AddRange(newItems);
					}
				}
            }
            catch (XmlException xex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                result.ErrorMessage = xex.Message;
                result.InnerException = xex;
            }
            catch (FormatException fex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                result.ErrorMessage = fex.Message;
                result.InnerException = fex;
            }
            catch (Exception ex)
            {
                result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                result.ErrorMessage = ex.Message;
                result.InnerException = ex;
            }

            return result;
        }

		/// <summary>
		/// Accepts only a NotificationItem sender. An Error root goes to ErrorHandle; otherwise the
		/// Result element decides success.
		/// </summary>
		private AsyncProcessResult ParseNotifyReset(NorroNexTransport Transport, object Target)
		{
			AsyncProcessResult result = new AsyncProcessResult();
			string data = Target as string;
			if (data == null)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
				return result;
			}
			NotificationItem item = Transport.Sender as NotificationItem;
			if (item == null)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_SENDER_EXCEPTION_ERROR);
				return result;
			}

			try
			{
				XElement xml = XElement.Parse(data);
				if (xml.Name == "Error")
				{
					this.ErrorHandle(result, xml);
				}
				else
				{
					// Convert.ToBoolean accepts "true" or "false" in any case, so "True" succeeds
					// and "False" becomes X_LIKE_SERVERRESPONSE_FALSE. Other text such as "1"
					// throws FormatException and becomes E_FORMAT_EXCEPTION_ERROR.
					bool ret = Convert.ToBoolean(xml.Element("Result").Value);
					if (!ret)
						result = ErrorHandler.MakeErrorResult((int)Errors.X_LIKE_SERVERRESPONSE_FALSE);
				}
			}
			catch (XmlException xex)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
				result.ErrorMessage = xex.Message;
				result.InnerException = xex;
			}
			catch (FormatException fex)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
				result.ErrorMessage = fex.Message;
				result.InnerException = fex;
			}
			catch (Exception ex)
			{
				result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
				result.ErrorMessage = ex.Message;
				result.InnerException = ex;
			}

			return result;
		}

    }
}
