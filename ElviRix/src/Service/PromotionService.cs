/*
 * Sends a promotion request for a game and turns the server's reply into a result. Promote creates
 * a transport under the name "Encryption", records the game as Sender, adds the current session ID
 * and the game's ID, and hooks the caller's handler. The constructor's registration routes replies
 * for that command to ParsePromotion. ParsePromotion turns a non-string reply, a missing game
 * sender, or unparsable XML into an error result. It hands an Error root to ErrorHandle and
 * returns any other well-formed reply as the result it first built.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using ElviRix.Features;

namespace ElviRix.Service
{
    public class PromotionService : NorroNexService
    {
        protected internal PromotionService()
        {
            RegisterCommand("Promotion.CreatePromotion", ParsePromotion);
        }

        public void Promote(XGame game, AsyncEventHandler eventHandler)
        {
            if (game == null)
            {
                throw new ArgumentNullException("game");
            }

            NorroNexTransport transport = NorroNexTransport.Create(this, "Encryption");
            transport.Sender = game;
            transport.Command = "Promotion.CreatePromotion";
            // The session comes from the global game manager rather than from the game, so a
            // current session must exist before Promote is called.
            transport.Parameters.Add("Game_Session", NorroNexGameManager.CurrentSession.ID);
            transport.Parameters.Add("PromotionGameId", game.GameID);
            transport.ProcessCompleted += eventHandler;
            transport.BeginRequest();
        }

        AsyncProcessResult ParsePromotion(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult Result = new AsyncProcessResult();

            string xmlText = Target as string;
            if (xmlText == null)
            {
                Result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
                return Result;
            }

            // Sender is set to the promoted XGame in Promote; if it is missing, the reply ends as
            // error 4107.
            XGame game = Transport.Sender as XGame;
            if (game == null)
            {
                Result = ErrorHandler.MakeErrorResult((int)Errors.E_SENDER_EXCEPTION_ERROR);
                return Result;
            }

            try
            {
                XElement root = XElement.Parse(xmlText);
                // Only the root name is checked, so any well-formed reply whose root is not Error
                // leaves Result untouched.
                if (root.Name == "Error")
                {
                    ErrorHandle(Result, root);
                }
            }
            catch (XmlException exc)
            {
                Result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                Result.ErrorMessage = exc.Message;
                Result.InnerException = exc;
            }
            catch (System.Exception exc)
            {
                // Any other failure becomes a general exception result carrying the message,
                // including one thrown inside ErrorHandle.
                Result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                Result.ErrorMessage = exc.Message;
                Result.InnerException = exc;
            }

            return Result;

        }

    }

    
}
