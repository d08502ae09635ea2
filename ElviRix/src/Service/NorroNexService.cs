/*
 * Base class for the services that turn downloaded replies into AsyncProcessResult values.
 * Subclasses register a parser for each command name in one static table that every subclass
 * shares. ProcessResult screens the result for network errors, then looks up the transport's
 * command and lets the matching parser build the result. The two ErrorHandle overloads copy an
 * error reply's code, message and level into a result.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Resources;
using ElviRix.Features;
using Microsoft.Xna.Framework.Media;

namespace ElviRix.Service
{
    /// <summary>
    /// 基础服务类
    /// </summary>
    public abstract class NorroNexService
    {
        // 命令--处理函数--列表
        protected static Dictionary<string, ParseResultCommand> m_Command = new Dictionary<string, ParseResultCommand>();

        /// <summary>
        /// 注册新命令处理函数
        /// </summary>
        /// <param name="CommandName">命令类型名</param>
        /// <param name="Command">处理函数</param>
        protected void RegisterCommand(string CommandName, ParseResultCommand Command)
        {
            // The table is static, so names must be unique across all subclasses. Registering the
            // same name twice makes Dictionary.Add throw ArgumentException.
            m_Command.Add(CommandName, Command);
        }

        /// <summary>
        /// 查找命令处理函数
        /// </summary>
        /// <param name="CommandName">命令类型名</param>
        /// <returns>命令处理函数，找不到则返回null</returns>
        protected ParseResultCommand FindCommand(string CommandName)
        {
            ParseResultCommand Command = null;
            // TryGetValue leaves Command null when the name is absent, which is why null means "no
            // parser".
            m_Command.TryGetValue(CommandName, out Command);
            return Command;
        }

        /// <summary>
        /// 处理下载的数据
        /// </summary>
        /// <param name="transport">传输对象</param>
        /// <param name="result">异步处理结果</param>
        /// <param name="Target">目标对象</param>
        public virtual void ProcessResult(NorroNexTransport transport, ref AsyncProcessResult result, string Target)
        {
            // Network errors stop processing before any parser runs; a request that got no answer
            // (404 on the phone, NE_RESPONSE_ERROR from the transports here) marks the network as
            // disconnected, and other network errors keep it marked connected.
            if (result != null && ErrorHandler.IsNetworkError(result.ErrorCode))
            {
                if (result.ErrorCode == 404 || result.ErrorCode == (int)Errors.NE_RESPONSE_ERROR)
                {
                    Network.IsConnect = false;
                }
                else
                {
                    Network.IsConnect = true;
                }
                return;
            }

            // Parsing runs only when the result is null or carries no network error.
            ParseResultCommand Parser = FindCommand(transport.Command);
            if (Parser != null)
            {
                // The parser's return value replaces the caller's result through the ref
                // parameter.
                result = Parser(transport, Target);
            }
            else
            {
                // A command with no registered parser is treated as a success.
                result = AsyncProcessResult.SuccessResult;
            }

            // Any response that reached the parsing stage marks the network as connected, even
            // when the parser reports an error.
            Network.IsConnect = true;
        }

        ///<summary>
        ///通用错误解析
        ///</summary>
        protected static void ErrorHandle(AsyncProcessResult result, XmlReader reader)
        {
            // Scans to the end of the reader, so the reader is fully consumed. Each of the three
            // elements is taken only when the very next node is text.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "ErrorCode")
                {
                    if (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            // For example, <ErrorCode>12</ErrorCode> sets 12. Non-numeric text
                            // makes Convert.ToInt32 throw, and that exception is not caught here.
                            result.ErrorCode = Convert.ToInt32(reader.Value);
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "ErrorMessage")
                {
                    if (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            result.ErrorMessage = reader.Value;
                        }
                    }
                }
                else if (reader.NodeType == XmlNodeType.Element && reader.Name == "Level")
                {
                    if (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Text)
                        {
                            result.Level = reader.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 通用错误解析
        /// </summary>
        /// <param name="result">异步处理结果</param>
        /// <param name="root">根节点</param>
        protected void ErrorHandle(AsyncProcessResult result, XElement root)
        {
            try
            {
                // A missing element makes Element return null, and the Value access then throws.
                // That exception, or a failed int.Parse, jumps to the catch block.
                result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                result.ErrorMessage = root.Element("ErrorMessage").Value;
                result.Level = root.Element("Level").Value;
            }
            catch (Exception)
            {
                // Overwrites the code and message with the XML format error, but Level keeps any
                // value already assigned. If result is null, the first assignment throws, and this
                // guard then skips the copy.
                AsyncProcessResult error = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                if (result != null && error != null)
                {
                    result.ErrorCode = error.ErrorCode;
                    result.ErrorMessage = error.ErrorMessage;
                }
            }
        }
    }
}
