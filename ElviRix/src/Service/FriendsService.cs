/*
 * Builds asynchronous social requests and parses their XML replies back into the model objects
 * that started them. The requests cover the timeline, comments, reposts, status posting and
 * deletion, follow relations and private messages. Each public method fills a NorroNexTransport
 * with a command name and parameters, puts the object the reply should update in Sender (and
 * sometimes a second object in Tag), subscribes the caller's handler to ProcessCompleted and calls
 * BeginRequest. The constructor pairs each command name with a private Parse method that takes the
 * transport and the response as Target, checks that Target is a string and Sender has the expected
 * type, then copies an Error element into the result or updates the sender. Several parsers build
 * a new list first and swap it into a shared collection under a lock on that collection, and most
 * turn malformed XML, bad formats and other exceptions into error results instead of throwing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ElviRix.Features;
using System.Xml.Linq;

namespace ElviRix.Service
{
    /// <summary>
    /// 社交信息服务
    /// </summary>
    public class FriendsService : NorroNexService
    {
        /// <summary>
        /// Pairs each Social command name with the parser for its reply; every request method below
        /// sets transport.Command to one of these exact strings. AddFollow, RemoveFollow and
        /// ShowFollow share ParseFollowMethod because each reply carries the same Follow element
        /// and the same Sender/Tag layout. Social.GetUnread is registered with a null parser.
        /// </summary>
        protected internal FriendsService()
            : base()
        {
            RegisterCommand("Social.HomeTimeline", ParseHomeTimeline);
            RegisterCommand("Social.GetComments", ParseGetComments);
            RegisterCommand("Social.GetReposts", ParseGetReposts);
            RegisterCommand("Social.UpdateStatus", ParseUpdateStatus);
            RegisterCommand("Social.Repost", ParseRepost);
            RegisterCommand("Social.Comment", ParseComment);
            RegisterCommand("Social.AddFollow", ParseFollowMethod);
            RegisterCommand("Social.RemoveFollow", ParseFollowMethod);
            RegisterCommand("Social.ShowFollow", ParseFollowMethod);
            RegisterCommand("Social.GetUnread", null);
            RegisterCommand("Social.ResetUnread", ParseResetUnread);
            RegisterCommand("Social.GetMessageThreads", ParseMessageThread);
            RegisterCommand("Social.GetMessages", ParseGetMessages);
            RegisterCommand("Social.SendMessage", ParseSendMessage);
            RegisterCommand("Social.DeleteStatus", ParseDeleteStatus);
            RegisterCommand("Social.DeleteComment", ParseDeleteComment);
            
        }

        /// <summary>
        /// 获取指定对象（用户、游戏）时间轴的消息
        /// </summary>
        /// <param name="timeline">时间轴</param>
        /// <param name="player">用户（默认为当前用户）</param>
        /// <param name="category">消息类型，可选，默认为全部消息类型</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void HomeTimeline(Timeline timeline, Player player, StatusCategory? category, AsyncEventHandler EventHandler)
        {
            // The timeline supplies the session, the paging window and, as Sender, the object
            // ParseHomeTimeline refills; a null timeline or a timeline without a session throws
            // before any transport is created.
            if (timeline == null || timeline.CurrentSession == null)
                throw new NullReferenceException();

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = timeline;
            transport.Command = "Social.HomeTimeline";
            // The session ID, not a player ticket, identifies the caller here, so this read works
            // for any session the timeline holds.
            transport.Parameters.Add("Game_Session", timeline.CurrentSession.ID);
            // Player_ID is sent only for a player with a non-empty ID; with a null player or empty
            // ID the parameter is left out and the summary describes that as the current user.
            if (player != null && !string.IsNullOrEmpty(player.ID))
                transport.Parameters.Add("Player_ID", player.ID);

            // The category goes out as its numeric value: a category whose underlying value is 2
            // is sent as "2". A null category omits the parameter, which the summary describes as
            // all types.
            if (category != null)
                transport.Parameters.Add("Category", ((int)category).ToString());

            // Offset and Size come from the timeline itself, so a caller pages by changing those
            // properties before calling again; ParseHomeTimeline then replaces timeline.Statuses
            // with only the page just returned.
            transport.Parameters.Add("Offset", timeline.Offset.ToString());
            transport.Parameters.Add("Size", timeline.Size.ToString());

            // The handler is subscribed before BeginRequest starts the request; a null handler
            // means the request still runs and the parser still updates the timeline, but no
            // caller is notified.
            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            // Timeline reads carry no ticket and go out with both flags false, unlike the
            // ticket-bearing calls in this class, which set IsSecureTransport to true.
            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }



        /// <summary>
        /// 游戏状态更新 (当前用户状态)
        /// </summary>
        /// <param name="status">游戏状态对象</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void UpdateStatus(MyStatus status, AsyncEventHandler EventHandler)
        {
            // Forwards with a null game, so the Game_ID sent falls back to the owner's current
            // session GameID.
            UpdateStatus(status, null, EventHandler);
        }

        /// <summary>
        /// 游戏状态更新 (当前用户状态)
        /// </summary>
        /// <param name="status">游戏状态对象</param>
        /// <param name="game">状态所属游戏，可选</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void UpdateStatus(MyStatus status, XGame game, AsyncEventHandler EventHandler)
        {
            // A null status or owner throws NullReferenceException, while an owner without a
            // session or an anonymous owner throws InvalidOperationException; all three checks run
            // before any transport is built.
            if (status == null || status.Owner == null)
                throw new NullReferenceException();
            if (status.Owner.CurrentSession == null)
                throw new InvalidOperationException("status is invalid.");
            if (status.Owner.IsAnonymous)
                throw new InvalidOperationException("status is invalid, player must login.");

            // Unlike the other requests this one is created with the extra "Stream" argument, uses
            // APIVersion 2 on port 443 with secure transport, and sends its values as
            // BodyParameters with UrlEncode set instead of Parameters; it is also the only request
            // here that can carry binary data.
            NorroNexTransport transport = NorroNexTransport.Create(this, "Stream");
            transport.Sender = status;
            transport.APIVersion = 2;
            transport.APIPort = 443;
            transport.IsSecureTransport = true;
            transport.Command = "Social.UpdateStatus";
            // Body parameter names here differ in case from those of the query-style requests
            // (game_Session, memberId), so they must be kept exactly as written when this request
            // is changed.
            transport.BodyParameters.Add(new StringParameter() { Name = "game_Session", Value = status.Owner.CurrentSession.ID, UrlEncode = true });
            transport.BodyParameters.Add(new StringParameter() { Name = "memberId", Value = status.Owner.ID, UrlEncode = true });
            // Game_ID is always sent: the given game's GameID when the game and its GameID are
            // non-null, otherwise the GameID of the owner's current session.
            if (game != null && game.GameID != null)
                transport.BodyParameters.Add(new StringParameter() { Name = "Game_ID", Value = game.GameID, UrlEncode = true });
            else
                transport.BodyParameters.Add(new StringParameter() { Name = "Game_ID", Value = status.Owner.CurrentSession.GameID, UrlEncode = true });
            // The three location fields are sent together or not at all, depending only on whether
            // the owner has a MyLocation.
            if (status.Owner.MyLocation != null)
            {
                transport.BodyParameters.Add(new StringParameter() { Name = "Longitude", Value = status.Owner.MyLocation.Longitude, UrlEncode = true });
                transport.BodyParameters.Add(new StringParameter() { Name = "Latitude", Value = status.Owner.MyLocation.Latitude, UrlEncode=true});
                transport.BodyParameters.Add(new StringParameter() { Name = "SiteName", Value = status.Owner.MyLocation.SiteName, UrlEncode = true });
            }

            // userProviderId is always present: the contract's provider ID when a contract is set,
            // otherwise Guid.Empty in string form. ParseUpdateStatus also looks at status.Contract
            // when the server rejects the post.
            if (status.Contract != null)
                transport.BodyParameters.Add(new StringParameter() { Name = "userProviderId", Value = status.Contract.Provider.ID, UrlEncode = true });
            else
                transport.BodyParameters.Add(new StringParameter() { Name = "userProviderId", Value = Guid.Empty.ToString(), UrlEncode = true });


            transport.BodyParameters.Add(new StringParameter() { Name = "status", Value = status.Content, UrlEncode = true });
            // The picture is attached only when it has at least one byte, and always under the
            // file name Share.png whatever the bytes hold.
            if (status.Picture != null && status.Picture.Length > 0)
                transport.BodyParameters.Add(new BinaryParameter() { Name = "pic", Value = status.Picture, FileName = "Share.png" });


            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.BeginRequest();
        }

        /// <summary>
        /// 删除状态
        /// </summary>
        /// <param name="status">要删除的状态</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void DeleteStatus(NorroNexStatus status, AsyncEventHandler EventHandler)
        {
            // Sender is the status so ParseDeleteStatus can confirm the reply belongs to a status
            // request; the parser does not remove the status from any local list.
            if (status == null)
                throw new ArgumentNullException("status");

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = status;
            transport.Command = "Social.DeleteStatus";
            // The ticket is taken from the global NorroNexGameManager session rather than from the
            // status, so a current session with a current player must exist even though only the
            // status is passed in.
            transport.Parameters.Add("Player_Ticket", NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Status_Id", status.ID);

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 从指定对象（用户、游戏）的时间轴上删除评论
        /// </summary>
        /// <param name="owner">被评论的状态</param>
        /// <param name="comment">要删除的评论</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void DeleteComemnt(NorroNexStatus owner, NorroNexStatus comment, AsyncEventHandler EventHandler)
        {
            // Both the comment and the status it belongs to are required; the status is needed
            // afterwards by ParseDeleteComment to remove the comment locally.
            if (owner == null)
                throw new ArgumentNullException("owner");
            if (comment == null)
                throw new ArgumentNullException("comment");



            NorroNexTransport transport = NorroNexTransport.Create(this);
            // The comment is Sender and the commented status rides in Tag, so that
            // ParseDeleteComment can remove the comment from owner.Comments.Statuses once the
            // server confirms.
            transport.Sender = comment;
            transport.Tag = owner;
            transport.Command = "Social.DeleteComment";
            // As in DeleteStatus, the ticket comes from the global current session, not from
            // either status argument.
            transport.Parameters.Add("Player_Ticket", NorroNexGameManager.CurrentSession.CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Comment_Id", comment.ID);

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }



        /// <summary>
        /// 得到当前用户的私信会话列表
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="offset">起始位置</param>
        /// <param name="page_Size">每页数量</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetMessageThread(MyPlayer CurrentPlayer, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            // CurrentPlayer must be non-null because its PlayerTicket is read directly. It is also
            // Sender, since ParseMessageThread replaces CurrentPlayer.MessageThread with the
            // returned page.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = CurrentPlayer;
            transport.Command = "Social.GetMessageThreads";
            transport.Parameters.Add("Player_Ticket", CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 得到与目标玩家的私信列表
        /// </summary>
        /// <param name="thread">私信会话</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetMessages(MessageThread thread, AsyncEventHandler EventHandler)
        {
            // The thread must have an owner, a counterpart and a counterpart ID that is not blank
            // after trimming; any of these missing throws NullReferenceException before the
            // transport is built.
            if (thread == null || thread.Owner == null || thread.ToPlayer==null || thread.ToPlayer.ID==null || thread.ToPlayer.ID.Trim()=="")
                throw new NullReferenceException();

            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = thread;
            transport.Command = "Social.GetMessages";
            // The owner's ticket authenticates the call and the counterpart's ID selects the
            // conversation; paging comes from the thread's own Offset and Size, so the caller
            // pages by changing those properties before calling again.
            transport.Parameters.Add("Player_Ticket", thread.Owner.PlayerTicket);
            transport.Parameters.Add("Player_Id", thread.ToPlayer.ID);
            transport.Parameters.Add("Offset", thread.Offset.ToString());
            transport.Parameters.Add("Size", thread.Size.ToString());

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 发送私信的调用
        /// </summary>
        /// <param name="CurrentPlayer">发送者</param>
        /// <param name="To">目标</param>
        /// <param name="message">私信内容</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void SendMessage(MyPlayer CurrentPlayer, Player To, string message, AsyncEventHandler EventHandler)
        {
            if (CurrentPlayer == null && To == null && To.ID.Trim()==null && message == null && message.Trim() == null)
                throw new NullReferenceException();
            
            
            // CurrentPlayer and To must be non-null here, as their PlayerTicket and ID are read
            // directly. ParseSendMessage only checks the Result flag and records nothing locally,
            // so the sent message shows up in a thread only after GetMessages runs again.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = CurrentPlayer;
            transport.Command = "Social.SendMessage";
            transport.Parameters.Add("Player_Ticket", CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("To", To.ID);
            transport.Parameters.Add("Message", message);

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }


        /// <summary>
        /// 关注用户
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="FollowPlayer">被关注用户</param>
        public void AddFollow(MyPlayer CurrentPlayer, Player FollowPlayer)
        {
            // Forwards with a null handler: the follow request still runs and ParseFollowMethod
            // still writes the returned state onto FollowPlayer, but no caller is notified.
            AddFollow(CurrentPlayer, FollowPlayer, null);
        }


        /// <summary>
        /// 关注用户
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="FollowPlayer">被关注用户</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void AddFollow(MyPlayer CurrentPlayer, Player FollowPlayer, AsyncEventHandler EventHandler)
        {
            // Both players must be non-null, as the ticket and ID are read directly. FollowPlayer
            // goes into Tag so ParseFollowMethod can write the returned FollowState onto it;
            // Sender must be a MyPlayer or the parser returns F_TOPROFILE_EXCEPTION without
            // reading the reply.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = CurrentPlayer;
            transport.Command = "Social.AddFollow";
            transport.Parameters.Add("Player_Ticket", CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Player_ID", FollowPlayer.ID);
            transport.Tag = FollowPlayer;
            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }



        /// <summary>
        /// 移除关注
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="FollowPlayer">被关注用户</param>
        public void RemoveFollow(MyPlayer CurrentPlayer, Player FollowPlayer)
        {
            // Forwards with a null handler; the local FollowState is still updated from the reply.
            RemoveFollow(CurrentPlayer, FollowPlayer, null);
        }

        /// <summary>
        /// 移除关注
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="FollowPlayer">被关注用户</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void RemoveFollow(MyPlayer CurrentPlayer, Player FollowPlayer, AsyncEventHandler EventHandler)
        {
            // Same Sender, Tag and parameter layout as AddFollow, so the shared parser treats both
            // replies alike; only the command name differs.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = CurrentPlayer;
            transport.Command = "Social.RemoveFollow";
            transport.Parameters.Add("Player_Ticket", CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Player_ID", FollowPlayer.ID);

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.Tag = FollowPlayer;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 查看关注关系
        /// </summary>
        /// <param name="CurrentPlayer">当前用户</param>
        /// <param name="FollowPlayer">被关注用户</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void ShowFollow(MyPlayer CurrentPlayer, Player FollowPlayer, AsyncEventHandler EventHandler)
        {
            // Reads the relationship without changing it; the returned FollowStates value is still
            // written to FollowPlayer.FollowState exactly as for AddFollow and RemoveFollow.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = CurrentPlayer;
            transport.Command = "Social.ShowFollow";
            transport.Parameters.Add("Player_Ticket", CurrentPlayer.PlayerTicket);
            transport.Parameters.Add("Player_ID", FollowPlayer.ID);

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.Tag = FollowPlayer;
            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 获取对象（用户、游戏）状态的评论列表
        /// </summary>
        /// <param name="news">状态</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetComments(NorroNexStatus news, AsyncEventHandler EventHandler)
        {
            // Requests the first page: offset 0 and page size 30.
            GetComments(news, 0, 30, EventHandler);
        }

        /// <summary>
        /// 获取对象（用户、游戏）发布状态的评论列表，返回的评论列表为按发布时间排序，先发布的先输出
        /// </summary>
        /// <param name="news">状态</param>
        /// <param name="offset">起始位置</param>
        /// <param name="page_Size">每页数量</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetComments(NorroNexStatus news, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            // Only negative values are rejected: an offset of 0 and a page size of 0 both pass and
            // are sent to the server as "0".
            if (news == null)
                throw new NullReferenceException();

            if(offset<0)
                throw new ArgumentException("Offset must be greater than 0");

            if (page_Size < 0)
                throw new ArgumentException("Size must be greater than 0");


            // No ticket is sent and the request is not secure; Sender is the status whose
            // Comments.Statuses the parser replaces with this page.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = news;
            transport.Command = "Social.GetComments";
            transport.Parameters.Add("Status_Id", news.ID);
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }

        /// <summary>
        /// 获取对象（用户、游戏）状态的转发列表
        /// <remarks>返回的转发列表为按发布时间排序，先发布的先输出</remarks>
        /// </summary>
        /// <param name="news">状态</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetReposts(NorroNexStatus news, AsyncEventHandler EventHandler)
        {
            // Requests the first page: offset 0 and page size 30.
            GetReposts(news, 0, 30, EventHandler);
        }

        /// <summary>
        /// 获取对象（用户、游戏）状态的转发列表
        /// <remarks>返回的转发列表为按发布时间排序，先发布的先输出</remarks>
        /// </summary>
        /// <param name="news">状态</param>
        /// <param name="offset">起始位置</param>
        /// <param name="page_Size">每页数量</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void GetReposts(NorroNexStatus news, int offset, int page_Size, AsyncEventHandler EventHandler)
        {
            // Same rules as GetComments: a null status throws, negative offset or size throws
            // ArgumentException, and zero is accepted for both.
            if (news == null)
                throw new NullReferenceException();
            

            if (offset < 0)
                throw new ArgumentException("Offset must be greater than 0");

            if (page_Size < 0)
                throw new ArgumentException("Size must be greater than 0");

            // Sender is the status whose Reposts.Statuses ParseGetReposts replaces with this page.
            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = news;
            transport.Command = "Social.GetReposts";
            transport.Parameters.Add("Status_Id", news.ID);
            transport.Parameters.Add("Offset", offset.ToString());
            transport.Parameters.Add("Size", page_Size.ToString());

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = false;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }


        /// <summary>
        /// 转发状态
        /// <remarks> Status_Id： 时间轴上某一条用户提交的信息。（必填）
        /// <para>Message： 用户输入的信息文本。（必填）</para>
        /// <para>Game_ID： 状态来自哪个游戏。（可选）</para>
        /// <para>Location：可选。</para>
        /// <para>Player_Ticket： 调用接口持有的用户身份验证字符串。（必填）</para>
        /// </remarks>
        /// </summary>
        /// <param name="news">转发</param>
        /// <param name="owner">转发者</param>
        /// <param name="Text">转发信息内容</param>
        public void Repost(NorroNexStatus news, MyPlayer owner, string Text)
        {
            // The shorter overloads of Repost each forward to the six-argument form with nulls, so
            // game ID, location and handler are then omitted from the request.
            Repost(news, owner, Text, null, null, null);
        }

        /// <summary>
        /// 转发状态
        /// <remarks> Status_Id： 时间轴上某一条用户提交的信息。（必填）
        /// <para>Text： 用户输入的信息文本。（长度在0-140个字符之间）（必填）</para>
        /// <para>Game_ID： 状态来自哪个游戏。（可选）</para>
        /// <para>Location：可选。</para>
        /// </remarks>
        /// </summary>
        /// <param name="news">转发</param>
        /// <param name="owner">转发者</param>
        /// <param name="Text">转发信息内容</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void Repost(NorroNexStatus news, MyPlayer owner, string Text, AsyncEventHandler EventHandler)
        {
            Repost(news, owner, Text, null, null, EventHandler);
        }

        /// <summary>
        /// 转发状态
        /// <remarks> Status_Id： 时间轴上某一条用户提交的信息。（必填）
        /// <para>Text： 用户输入的信息文本。（长度在0-140个字符之间）（必填）</para>
        /// <para>Game_ID： 状态来自哪个游戏。（可选）</para>
        /// <para>Location：可选。</para>
        /// </remarks>
        /// </summary>
        /// <param name="news">转发</param>
        /// <param name="owner">转发者</param>
        /// <param name="Text">转发信息内容</param>
        /// <param name="GameId">游戏ID</param>
        /// <param name="location">位置</param>
        public void Repost(NorroNexStatus news, MyPlayer owner, string Text, string GameId, XLocation location)
        {
            Repost(news, owner, Text, GameId, location, null);
        }

        /// <summary>
        /// 转发状态
        /// <remarks> Status_Id： 时间轴上某一条用户提交的信息。（必填）
        /// <para>Text： 用户输入的信息文本。（长度在0-140个字符之间）（必填）</para>
        /// <para>Game_ID： 状态来自哪个游戏。（可选）</para>
        /// <para>Location：可选。</para>
        /// </remarks>
        /// </summary>
        /// <param name="news">转发</param>
        /// <param name="owner">转发者</param>
        /// <param name="Text">转发信息内容</param>
        /// <param name="GameId">游戏ID</param>
        /// <param name="location">位置</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void Repost(NorroNexStatus news, MyPlayer owner, string Text, string GameId, XLocation location, AsyncEventHandler EventHandler)
        {
            // Only the status and the reposting player are checked; Text, GameId and location are
            // passed on as given.
            if (news == null || owner == null)
                throw new NullReferenceException();

            NorroNexTransport transport = NorroNexTransport.Create(this);
            // Sender is the status being reposted; ParseRepost appends the created repost to its
            // Reposts list and returns it in the result.
            transport.Sender = news;
            transport.Command = "Social.Repost";
            transport.Parameters.Add("Player_Ticket", owner.PlayerTicket);
            transport.Parameters.Add("Status_Id", news.ID);

            // A status that is itself a repost also sends its Origin's ID as Origin_Id, alongside
            // its own Status_Id.
            if (news.Origin != null)
                transport.Parameters.Add("Origin_Id", news.Origin.ID);

            transport.Parameters.Add("Text", Text);

            // A null, empty or whitespace-only GameId counts as absent, so "  " leaves Game_ID
            // out.
            if (GameId != null && GameId.Trim() != "")
                transport.Parameters.Add("Game_ID", GameId);

            // The three location values are added together or not at all, depending only on
            // whether a location was passed.
            if (location != null)
            {
                transport.Parameters.Add("Longitude", location.Longitude);
                transport.Parameters.Add("Latitude", location.Latitude);
                transport.Parameters.Add("SiteName", location.SiteName);
            }

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }


        /// <summary>
        /// 发布评论
        /// </summary>
        /// <param name="news">被评论对象</param>
        /// <param name="Text">评论文字</param>
        /// <param name="owner">评论者</param>
        public void Comment(NorroNexStatus news, MyPlayer owner, string Text)
        {
            // The shorter overloads of Comment each forward to the six-argument form with nulls
            // for whatever they omit.
            Comment(news, owner, Text, null, null, null);
        }


        /// <summary>
        /// 发布评论
        /// </summary>
        /// <param name="news">被评论对象</param>
        /// <param name="Text">评论文字</param>
        /// <param name="owner">评论者</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void Comment(NorroNexStatus news, MyPlayer owner, string Text, AsyncEventHandler EventHandler)
        {
            Comment(news, owner, Text, null, null, EventHandler);
        }

        /// <summary>
        /// 发布评论
        /// </summary>
        /// <param name="news">被评论对象</param>
        /// <param name="Text">评论文字</param>
        /// <param name="owner">评论者</param>
        /// <param name="GameId">游戏ID</param>
        /// <param name="location">位置</param>
        public void Comment(NorroNexStatus news, MyPlayer owner, string Text, string GameId, XLocation location)
        {
            Comment(news, owner, Text, GameId, location, null);
        }


        /// <summary>
        /// 发布评论
        /// </summary>
        /// <param name="news">被评论对象</param>
        /// <param name="Text">评论文字</param>
        /// <param name="owner">评论者</param>
        /// <param name="GameId">游戏ID</param>
        /// <param name="location">位置</param>
        /// <param name="EventHandler">异步调用事件句柄</param>
        public void Comment(NorroNexStatus news, MyPlayer owner, string Text, string GameId, XLocation location, AsyncEventHandler EventHandler)
        {
            // Same checks and parameters as Repost except that no Origin_Id is sent; ParseComment
            // later checks that the status echoed in the reply has the same ID as the status
            // commented on here.
            if (news == null || owner == null)
                throw new NullReferenceException();


            NorroNexTransport transport = NorroNexTransport.Create(this);
            transport.Sender = news;
            transport.Command = "Social.Comment";
            transport.Parameters.Add("Player_Ticket", owner.PlayerTicket);
            transport.Parameters.Add("Status_Id", news.ID);
            transport.Parameters.Add("Text", Text);
            

            if (GameId != null && GameId.Trim() != "")
                transport.Parameters.Add("Game_ID", GameId);

            if (location != null)
            {
                transport.Parameters.Add("Longitude", location.Longitude);
                transport.Parameters.Add("Latitude", location.Latitude);
                transport.Parameters.Add("SiteName", location.SiteName);
            }

            if (EventHandler != null)
                transport.ProcessCompleted += EventHandler;

            transport.IsSecureTransport = true;
            transport.IsEncrypt = false;
            transport.BeginRequest();
        }


        /// <summary>
        /// Expects Sender to be a MessageThread; for any other sender the result is returned as
        /// constructed without the reply being read. Only XmlException is caught in this parser, so
        /// other exceptions leave the method.
        /// </summary>
        AsyncProcessResult ParseResetUnread(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            // A Target that is not a string, null included, is reported as E_XML_EXCEPTION_ERROR
            // before the sender is looked at; every parser in this class starts with this same
            // check.
            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MessageThread target = Transport.Sender as MessageThread;
                if (target != null)
                {
                    XElement root = null;
                    try
                    {
                        root = XElement.Parse(Xml);
                    }
                    catch (XmlException)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                        return result;
                    }
                    // The Error element must contain ErrorCode as an integer, plus ErrorMessage
                    // and Level; their values are copied field by field here instead of through
                    // ErrorHandle.
                    if (root.Name == "Error")
                    {
                        result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                        result.ErrorMessage = root.Element("ErrorMessage").Value;
                        result.Level = root.Element("Level").Value;
                        return result;

                    }
                    else
                    {
                        XElement resultNode = root.Element("Result");

                        if (resultNode != null)
                        {
                            // ToLower makes the comparison case-insensitive, so "True" and "TRUE"
                            // give ErrorCode 0 while "1" or "yes" give
                            // X_LIKE_SERVERRESPONSE_FALSE; a reply without a Result element gives
                            // E_UNKNOW_ERROR_TYPE.
                            if (resultNode.Value != null && resultNode.Value.ToLower() == "true")
                                result.ErrorCode = 0;
                            else
                                result = ErrorHandler.MakeErrorResult((int)Errors.X_LIKE_SERVERRESPONSE_FALSE);
                        }
                        else
                            result = ErrorHandler.MakeErrorResult((int)Errors.E_UNKNOW_ERROR_TYPE);
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Rebuilds the sender player's whole MessageThread list from the reply and puts the root's
        /// IsHaveData attribute, as a bool, in result.Tag.
        /// </summary>
        AsyncProcessResult ParseMessageThread(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MyPlayer player = Transport.Sender as MyPlayer;

                // A sender that is not a MyPlayer yields F_TOPROFILE_EXCEPTION before the XML is
                // parsed.
                if (player == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.F_TOPROFILE_EXCEPTION);
                    return result;

                }

                XElement root = null;

                try
                {
                    root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                        ErrorHandle(result, root);
                    else
                    {
                        // Convert.ToBoolean accepts only "True" or "False" in any case, so other
                        // text raises FormatException and ends as E_FORMAT_EXCEPTION_ERROR, while
                        // a missing attribute ends in the general catch as E_EXCEPTION_ERROR.
                        result.Tag = Convert.ToBoolean(root.Attribute("IsHaveData").Value);

                        // A reply without a MessageThreads element returns success with Tag set
                        // and leaves the existing thread list untouched.
                        XElement listNode = root.Element("MessageThreads");

                        if (listNode != null)
                        {
                            List<MessageThread> TMP = new List<MessageThread>();
                            foreach (XElement messageNode in listNode.Elements("MessageThread"))
                            {
                                // Each counterpart is rebuilt as a new OnlinePlayer. PlayerId,
                                // Account, Title, PhotoUrl, MessageCount, LastMessage, LastTime
                                // and UnreadCount are all required, and one missing or malformed
                                // attribute fails the whole parse, so no thread from this reply is
                                // stored.
                                string playerId = messageNode.Attribute("PlayerId").Value;
                                string playerAccount = messageNode.Attribute("Account").Value;
                                string playerTitle = messageNode.Attribute("Title").Value;
                                OnlinePlayer Player = new OnlinePlayer(playerId, playerAccount, playerTitle);

                                Player.PhotoUrl = messageNode.Attribute("PhotoUrl").Value;

                                // Every thread is owned by the sender player and points to the
                                // freshly built counterpart, so counterpart objects are not shared
                                // with any earlier list.
                                MessageThread thread = new MessageThread(player, Player);
                                thread.MessageCount = Convert.ToInt32(messageNode.Attribute("MessageCount").Value);
                                thread.LastMessage = messageNode.Attribute("LastMessage").Value;
                                // Only the Ticks of the parsed time are kept and the kind is
                                // relabelled as UTC: a value without a zone designator reading
                                // 08:00 becomes 08:00 UTC whatever the local zone is.
                                thread.LastTime = new DateTime(Convert.ToDateTime(messageNode.Attribute("LastTime").Value).Ticks, DateTimeKind.Utc);
                                thread.UnreadCount = Convert.ToInt32(messageNode.Attribute("UnreadCount").Value);


                                XElement badgeElement = messageNode.Element("Badges");
                                if (badgeElement != null)
                                {
                                    List<Badge> bdList = new List<Badge>();

                                    foreach (XElement badgeNode in badgeElement.Elements("Badge"))
                                    {
                                        Badge bd = ParseBadgeElement(badgeNode);
                                        bdList.Add(bd);
                                    }

                                    // Badges are attached to the counterpart player, not to the
                                    // thread; they are parsed into a local list first, so a bad
                                    // Badge node throws before any badge is added.
                                    lock (Player.Badges)
                                        Player.Badges.AddRange(bdList);
                                }

                                TMP.Add(thread);
                            }
                            // The shared list is cleared and refilled under its own lock only
                            // after every node has parsed, so code holding the same lock never
                            // sees a half-filled list, and a failure keeps the previous threads.
                            lock (player.MessageThread)
                            {
                                player.MessageThread.Clear();
                                player.MessageThread.AddRange(TMP);
                            }
                        }
                    }


                }
                catch (XmlException xmlExc)
                {
                    // The catch order matters: XmlException and FormatException get their own
                    // codes before the general handler, and each branch replaces result entirely,
                    // dropping any Tag set earlier.
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

            }
            return result;
        }

        /// <summary>
        /// Reads the Name, Icon and Description attributes of one Badge node, with Icon becoming
        /// ImageUrl; a missing attribute throws to the caller, whose catch then reports it.
        /// </summary>
        Badge ParseBadgeElement(XElement target)
        {
            Badge bd = new Badge();
            bd.Name = target.Attribute("Name").Value;
            bd.ImageUrl = target.Attribute("Icon").Value;
            bd.Description = target.Attribute("Description").Value;

            return bd;
        }

        /// <summary>
        /// Replaces the sender thread's Messages with this page and sets the thread's CanNext from
        /// the root's IsHaveData attribute. A sender that is not a MessageThread returns the result
        /// as constructed without reading the reply.
        /// </summary>
        AsyncProcessResult ParseGetMessages(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MessageThread msgThread = Transport.Sender as MessageThread;

                if (msgThread != null)
                {
                    XElement root = null;

                    try
                    {
                        root = XElement.Parse(Xml);
                        // The Messages child is looked up before the Error check; on an Error root
                        // it is simply unused because the method returns first.
                        XElement messageNode=root.Element("Messages");

                        if (root.Name == "Error")
                        {
                            ErrorHandle(result, root);
                            return result;
                        }
                        else
                        {

                            if (messageNode != null)
                            {

                                // The query is lazy: the attributes are read only during the
                                // foreach below, after Messages has already been cleared, so a
                                // malformed Message node leaves the thread holding just the
                                // messages added before it.
                                var msgs = from el in messageNode.Elements("Message")
                                           select new Message(msgThread)
                                           {
                                               // Type is Send only when the trimmed text is exactly
                                               // "Send" (case-sensitive) and Receive for anything
                                               // else; IsRead compares case-insensitively with
                                               // "true", so "1" reads as false rather than raising
                                               // an error. DateTime gets the same UTC relabelling
                                               // as the message threads.
                                               Text = el.Attribute("Text").Value,
                                               DateTime = new DateTime(Convert.ToDateTime(el.Attribute("DateTime").Value).Ticks, DateTimeKind.Utc),
                                               Type = el.Attribute("Type").Value.Trim() == "Send" ? MessageType.Send : MessageType.Receive,
                                               IsRead = el.Attribute("IsRead").Value.Trim().ToLower() == "true" ? true : false
                                           };

                                msgThread.Messages.Clear();

                                foreach (Message msg in msgs)
                                    msgThread.Messages.Add(msg);

                                // CanNext is read only after the new messages were added, so a
                                // missing or malformed IsHaveData reports an error while the new
                                // messages stay in place; without a Messages element CanNext is
                                // not touched.
                                msgThread.CanNext = Convert.ToBoolean(root.Attribute("IsHaveData").Value);
                            }
                        }
                    }
                    catch (XmlException xmlExc)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                        result.ErrorMessage = xmlExc.Message;
                        result.InnerException = xmlExc;
                    }
                    catch (FormatException FmtExc)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                        result.ErrorMessage = FmtExc.Message;
                        result.InnerException = FmtExc;
                    }
                    catch (Exception exc)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                        result.ErrorMessage = exc.Message;
                        result.InnerException = exc;
                    }

                }

            }
            return result;
        }

        /// <summary>
        /// Only confirms delivery: a Result of "true" in any case gives ErrorCode 0. Unlike the
        /// other parsers, malformed XML maps to X_PARSE_LIST_EXCEPTION, and a sender other than
        /// MyPlayer returns the result as constructed.
        /// </summary>
        AsyncProcessResult ParseSendMessage(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MyPlayer player = Transport.Sender as MyPlayer;
                if (player != null)
                {
                    XElement root = null;
                    try
                    {
                        root = XElement.Parse(Xml);
                    }catch(XmlException exc)
                    {
                        result = ErrorHandler.MakeErrorResult((int)Errors.X_PARSE_LIST_EXCEPTION);
                        result.InnerException = exc;
                        return result;
                    }

                    if (root.Name == "Error")
                    {
                        // As in ParseResetUnread, the Error element must contain an integer
                        // ErrorCode, an ErrorMessage and a Level, which are copied in directly.
                        result.ErrorCode = int.Parse(root.Element("ErrorCode").Value);
                        result.ErrorMessage = root.Element("ErrorMessage").Value;
                        result.Level = root.Element("Level").Value;
                    }
                    else
                    {
                        XElement resultNode = root.Element("Result");

                        if (resultNode != null)
                        {
                            if (resultNode.Value != null && resultNode.Value.ToLower() == "true")
                                result.ErrorCode = 0;
                            else
                                result = ErrorHandler.MakeErrorResult((int)Errors.X_LIKE_SERVERRESPONSE_FALSE);
                        }
                        else
                            result = ErrorHandler.MakeErrorResult((int)Errors.E_UNKNOW_ERROR_TYPE);
                    }
                }

            }
            return result;
        }

        /// <summary>
        /// Streams the reply with an XmlReader instead of loading it whole, stopping at the first
        /// Error element and reading FollowStates from every Follow element it meets; when several
        /// Follow elements appear, the last one decides the state.
        /// </summary>
        AsyncProcessResult ParseFollowMethod(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MyPlayer player = Transport.Sender as MyPlayer;

                if (player == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.F_TOPROFILE_EXCEPTION);
                    return result;
                }

                // op is the other player from the request's Tag, whose FollowState this parser
                // updates; it stays null when Tag holds anything other than a Player.
                Player op=null;

                if (Transport.Tag != null)
                {
                    op = Transport.Tag as Player;
                }

                StringReader reader = new StringReader(Xml);
                XmlReader xmlReader = XmlReader.Create(reader);
                FollowState? tmpState;
                tmpState = null;


                try
                {
                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            if (xmlReader.Name == "Error")
                            {
                                // The XmlReader-based ErrorHandle is called through the class name
                                // here, unlike the XElement form used by the other parsers;
                                // returning at once skips the Tag assignment after the loop.
                                NorroNexService.ErrorHandle(result, xmlReader);
                                return result;
                            }
                            else if (xmlReader.Name == "Follow")
                            {
                                // FollowStates must be an integer from 0 to 3 inclusive. "2" is
                                // cast to FollowState 2, "4" or "-1" returns
                                // F_TOPROFILE_INVALIDSTATE, a non-number raises FormatException,
                                // and a missing attribute gives null, which Convert.ToInt32 turns
                                // into 0.
                                string value = xmlReader.GetAttribute("FollowStates");
                                int val = Convert.ToInt32(value);

                                if (val < 0 || val > 3)
                                {
                                    result = ErrorHandler.MakeErrorResult((int)Errors.F_TOPROFILE_INVALIDSTATE);
                                    return result;
                                }

                                tmpState = (FollowState)val;

                                if (op != null && tmpState!=null)
                                    op.FollowState = (FollowState)tmpState;
                            }

                        }
                    }

                    // Reached only after the whole reply has been read without an Error element;
                    // the result then carries the requested player object.
                    result.Tag = Transport.Tag;
                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

                // Runs after the try block, so once a state had been read, even a catch branch
                // that replaced result gets the state reapplied and the player set back in
                // result.Tag.
                if (tmpState != null)
                {
                    op.FollowState = (FollowState)tmpState;
                    result.Tag = op;
                }

            }
            return result;
        }

        /// <summary>
        /// Replaces timeline.Statuses with this page and sets timeline.CanNext, also returned in
        /// result.Tag, from the IsHaveData attribute of the Statuses element.
        /// </summary>
        AsyncProcessResult ParseHomeTimeline(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                Timeline timeline = Transport.Sender as Timeline;

                // A sender that is not a Timeline yields SS_LEADERBOARD_INSTANCE_NULL before the
                // XML is read.
                if (timeline == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_INSTANCE_NULL);
                    return result;
                }

                StringReader reader = new StringReader(Xml);
                XmlReader xmlReader = XmlReader.Create(reader);
                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        // A success reply must contain a Statuses element with IsHaveData; without
                        // it the lookup throws and the general catch reports E_EXCEPTION_ERROR.
                        // CanNext is set before the loop, so it keeps the new value even if a
                        // later status fails to parse and the old statuses stay.
                        timeline.CanNext = Convert.ToBoolean(root.Element("Statuses").Attribute("IsHaveData").Value);

                        result.Tag = timeline.CanNext;

                        IList<NorroNexStatus> TmpList = new List<NorroNexStatus>();
                        foreach (XElement statusNode in root.Elements("Statuses").Elements("Status"))
                        {
                            // Top-level statuses are created with the timeline as their parent;
                            // the nested origin below is created without one.
                            NorroNexStatus status = new NorroNexStatus(timeline);
                            ParseStatus(statusNode, status);

                            // The publisher is parsed after ParseStatus because ParsePublisher
                            // branches on the status Type that ParseStatus sets.
                            var publisherNode = statusNode.Element("Publisher");

                            if (publisherNode != null)
                            {
                                ParsePublisher(publisherNode, status);
                            }

                            XElement originNode = statusNode.Element("Origin");

                            if (originNode != null)
                            {
                                // A repost carries its source in an Origin element. When the
                                // origin's IsDeleted reads true, only that flag is kept and none
                                // of its other fields or its publisher are parsed, so a deleted
                                // origin has no ID or text locally.
                                status.Origin = new NorroNexStatus();

                                var IsDeletedNode = originNode.Element("IsDeleted");

                                // IsDeleted is optional; when present it must be "True" or "False"
                                // in any case, otherwise FormatException fails the whole page.
                                if (IsDeletedNode != null)
                                    status.Origin.IsDeleted = Convert.ToBoolean(IsDeletedNode.Value);

                                if (!status.Origin.IsDeleted)
                                {
                                    ParseStatus(originNode, status.Origin);
                                    var originPublisherNode = originNode.Element("Publisher");

                                    if (originPublisherNode != null)
                                    {
                                        ParsePublisher(originPublisherNode, status.Origin);
                                    }
                                }
                            }

                            TmpList.Add(status);
                        }
                        // The swap happens under a lock on the Statuses list only after every
                        // status parsed, so a failure anywhere in the page keeps the previous
                        // statuses.
                        lock (timeline.Statuses)
                        {
                            timeline.Statuses.Clear();
                            timeline.Statuses.AddRange(TmpList);
                        }
                    }

                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }


            }
            return result;
        }

        /// <summary>
        /// Parses Social.UpdateStatus. The posted status comes back as a new NorroNexStatus in
        /// result.Tag. The MyStatus that was sent is not updated.
        /// </summary>
        AsyncProcessResult ParseUpdateStatus(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                MyStatus status = Transport.Sender as MyStatus;

                // A sender that is not a MyStatus returns mP_Update_STATUS_NULL before the reply
                // is read.
                if (status == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.mP_Update_STATUS_NULL);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);

                        // 绑定用户无法更新用户状态
                        if ((result.ErrorCode == 1029 
                            || result.ErrorCode == 1025
                            || result.ErrorCode == 1024)
                            && status.Contract!=null 
                            && status.Contract.Player!=null)
                        {

                            // For error codes 1029, 1025 or 1024, when the status was posted
                            // through a contract with a player, the contract's MemberId is cleared
                            // and the contract leaves the player's WritableSNSContracts under a
                            // lock on that list; the error itself is still returned unchanged.
                            lock (status.Contract.Player.WritableSNSContracts)
                            {
                                status.Contract.MemberId = null;

                                if (status.Contract.Player.WritableSNSContracts.Contains(status.Contract))
                                    status.Contract.Player.WritableSNSContracts.Remove(status.Contract);
                            }

                        }
                    }
                    else
                    {
                        XElement statusNode = root.Element("Status");

                        if (statusNode != null)
                        {
                            // The returned status gets no parent timeline and is not added to any
                            // list. A success reply without a Status element returns a success
                            // result with Tag left unset.
                            NorroNexStatus newStatus = new NorroNexStatus();
                            

                            ParseStatus(statusNode, newStatus);

                            var publisherNode = statusNode.Element("Publisher");

                            if (publisherNode != null)
                            {
                                ParsePublisher(publisherNode, newStatus);
                            }

                            result.Tag = newStatus;

                        }
                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

            }
            return result;
        }
 
        /// <summary>
        /// Only reports the outcome of a deletion; the deleted status is not removed from any
        /// timeline or list here. A sender that is not a NorroNexStatus gives
        /// E_SENDER_EXCEPTION_ERROR.
        /// </summary>
        AsyncProcessResult ParseDeleteStatus(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus status = Transport.Sender as NorroNexStatus;

                if (status == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_SENDER_EXCEPTION_ERROR);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        XElement resultNode = root.Element("Result");

                        // The Result element is required and must read "true" or "false" in any
                        // case. "false" gives X_LIKE_SERVERRESPONSE_FALSE, other text ends as
                        // E_FORMAT_EXCEPTION_ERROR, and a missing element ends in the general
                        // catch.
                        bool isDelete = Convert.ToBoolean(resultNode.Value);

                        if (!isDelete)
                            result = ErrorHandler.MakeErrorResult((int)Errors.X_LIKE_SERVERRESPONSE_FALSE);
                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

            }
            return result;
        }

        /// <summary>
        /// The comment comes from Sender and the commented status from Tag. Only the comment is
        /// required; without an owner the local removal is skipped, but result.Tag still returns
        /// the comment after a confirmed delete.
        /// </summary>
        AsyncProcessResult ParseDeleteComment(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus owner = Transport.Tag as NorroNexStatus;
                NorroNexStatus comment = Transport.Sender as NorroNexStatus;

                if (comment == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_SENDER_EXCEPTION_ERROR);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        XElement resultNode = root.Element("Result");

                        bool isDelete = Convert.ToBoolean(resultNode.Value);

                        // A Result of false is not turned into an error here: the result stays as
                        // constructed, Tag stays unset, and the comment stays in the owner's list.
                        if (isDelete)
                        {
                            if( owner != null)
                            {
                                // Remove deletes the first element equal to comment, under the
                                // same lock that ParseGetComments uses when it replaces this list.
                                lock (owner.Comments.Statuses)
                                    owner.Comments.Statuses.Remove(comment);
                            }

                            result.Tag = comment;
                        }

                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

            }
            return result;
        }

        /// <summary>
        /// Replaces the sender status's Comments.Statuses with this page, puts the Comments
        /// element's IsHaveData flag in result.Tag, and makes the commented status the Origin of
        /// each comment.
        /// </summary>
        AsyncProcessResult ParseGetComments(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus target = Transport.Sender as NorroNexStatus;

                if (target == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.mP_Update_STATUS_NULL);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        // Comments are nested inside a Status element; a reply lacking either
                        // Status or Comments still succeeds and leaves the existing comment list
                        // and Tag untouched.
                        XElement statusElement = root.Element("Status");

                        if (statusElement != null)
                        {
                            XElement commentNode = statusElement.Element("Comments");

                            if (commentNode != null)
                            {
                                result.Tag = Convert.ToBoolean(commentNode.Attribute("IsHaveData").Value);
                                List<NorroNexStatus> list = new List<NorroNexStatus>();
                                foreach (XElement element in commentNode.Elements("Comment"))
                                {
                                    NorroNexStatus comment = new NorroNexStatus();
                                    ParseStatus(element, comment);

                                    var publisherNode = element.Element("Publisher");

                                    if (publisherNode != null)
                                    {
                                        ParsePublisher(publisherNode, comment);
                                    }

                                    comment.Origin = target;
                                    list.Add(comment);
                                }
                                // The list is swapped under its own lock only after every comment
                                // parsed, so a malformed comment keeps the previous page.
                                lock (target.Comments.Statuses)
                                {
                                    target.Comments.Statuses.Clear();
                                    target.Comments.Statuses.AddRange(list);
                                }
                            }
                        }
                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }
            }
            return result;
        }

        /// <summary>
        /// Works like ParseGetComments, but reads a top-level Reposts element, which is required:
        /// without it the lookup throws and the general catch reports E_EXCEPTION_ERROR.
        /// </summary>
        AsyncProcessResult ParseGetReposts(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus target = Transport.Sender as NorroNexStatus;

                if (target == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.SS_LEADERBOARD_INSTANCE_NULL);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {

                        List<NorroNexStatus> list = new List<NorroNexStatus>();
                        result.Tag = Convert.ToBoolean(root.Element("Reposts").Attribute("IsHaveData").Value);
                        foreach (XElement element in root.Element("Reposts").Elements("Repost"))
                        {
                            NorroNexStatus repost = new NorroNexStatus();
                            ParseStatus(element, repost);

                            var publisherNode = element.Element("Publisher");

                            if (publisherNode != null)
                            {
                                ParsePublisher(publisherNode, repost);
                            }

                            // Each repost points back to the sender status through Origin, and the
                            // finished page replaces target.Reposts.Statuses under a lock on that
                            // list.
                            repost.Origin = target;
                            list.Add(repost);
                        }

                        lock (target.Reposts.Statuses)
                        {
                            target.Reposts.Statuses.Clear();
                            target.Reposts.Statuses.AddRange(list);
                        }

                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }
            }
            return result;
        }

        /// <summary>
        /// Builds the newly created repost from the reply, with its Origin parsed when present,
        /// appends it to the sender status's Reposts and returns it in result.Tag.
        /// </summary>
        AsyncProcessResult ParseRepost(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus target = Transport.Sender as NorroNexStatus;

                if (target == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.mP_Update_STATUS_NULL);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        XElement statusElement = root.Element("Status");

                        if (statusElement != null)
                        {
                            NorroNexStatus retStatus = new NorroNexStatus();
                            ParseStatus(statusElement, retStatus);

                            var publisherNode = statusElement.Element("Publisher");

                            if (publisherNode != null)
                            {
                                ParsePublisher(publisherNode, retStatus);
                            }

                            var originNode = statusElement.Element("Origin");
                            if (originNode != null)
                            {
                                // No IsDeleted check is made here, so the Origin element must
                                // carry every field that ParseStatus requires.
                                retStatus.Origin = new NorroNexStatus();ParseStatus(originNode, retStatus.Origin);
                                var originPublisherNode = originNode.Element("Publisher");

                                if (originPublisherNode != null)
                                {
                                    ParsePublisher(originPublisherNode, retStatus.Origin);
                                }
                            }
                            // The new repost is appended to the existing list rather than
                            // replacing it, so a list loaded by GetReposts keeps its earlier page
                            // plus this item.
                            target.Reposts.Statuses.Add(retStatus);
                            result.Tag = retStatus;


                        }
                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }

            }
            return result;
        }

        /// <summary>
        /// Appends every Comment under the echoed Status to the sender's Comments.Statuses, without
        /// setting Origin on them as ParseGetComments does. A reply without a Status or Comments
        /// element succeeds and adds nothing.
        /// </summary>
        AsyncProcessResult ParseComment(NorroNexTransport Transport, object Target)
        {
            AsyncProcessResult result = new AsyncProcessResult();
            string Xml = Target as string;

            if (Xml == null)
                result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_EXCEPTION_ERROR);
            else
            {
                NorroNexStatus target = Transport.Sender as NorroNexStatus;

                if (target == null)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.mP_Update_STATUS_NULL);
                    return result;
                }

                try
                {
                    XElement root = XElement.Parse(Xml);

                    if (root.Name == "Error")
                    {
                        ErrorHandle(result, root);
                    }
                    else
                    {
                        XElement statusElement = root.Element("Status");

                        if (statusElement != null)
                        {
                            #region 检查返回的被评论消息是否正确
                            // Both IDs are trimmed and compared case-sensitively; the echoed
                            // Status must have an ID element and the sender must have a non-null
                            // ID, or the general catch reports E_EXCEPTION_ERROR.
                            if (target.ID.Trim() != statusElement.Element("ID").Value.Trim())
                            {
                                result = ErrorHandler.MakeErrorResult((int)Errors.X_LIKESTATUS_RESPONSE_ERROR);
                                return result;
                            }
                            #endregion

                            XElement commentNode = statusElement.Element("Comments");

                            if (commentNode != null)
                            {

                                foreach (XElement element in commentNode.Elements("Comment"))
                                {
                                    NorroNexStatus comment = new NorroNexStatus();
                                    ParseStatus(element, comment);

                                    var publisherNode = element.Element("Publisher");

                                    if (publisherNode != null)
                                    {
                                        ParsePublisher(publisherNode, comment);

                                    }

                                    // Comments are appended in reply order after any comments
                                    // already held, not swapped in as a new list.
                                    target.Comments.Statuses.Add(comment);
                                }
                            }


                        }
                    }


                }
                catch (XmlException xmlExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_XML_FORMAT_ERROR);
                    result.ErrorMessage = xmlExc.Message;
                    result.InnerException = xmlExc;
                }
                catch (FormatException FmtExc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_FORMAT_EXCEPTION_ERROR);
                    result.ErrorMessage = FmtExc.Message;
                    result.InnerException = FmtExc;
                }
                catch (Exception exc)
                {
                    result = ErrorHandler.MakeErrorResult((int)Errors.E_EXCEPTION_ERROR);
                    result.ErrorMessage = exc.Message;
                    result.InnerException = exc;
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the fields shared by statuses, comments, reposts and origins. ID, Type, Text,
        /// DateTime and Sources are required; Gameid, Image, CommentCount and RtCount are optional,
        /// and a missing one leaves the existing value on the status.
        /// </summary>
        static void ParseStatus(XElement statusElement, NorroNexStatus status)
        {
            status.ID = statusElement.Element("ID").Value;
            // Type is matched by enum name ignoring case, so "normal" and "Normal" parse alike and
            // Enum.Parse also accepts a numeric string; an unknown name throws ArgumentException,
            // which callers report as E_EXCEPTION_ERROR.
            status.Type = (StatusType)(Enum.Parse(typeof(StatusType), statusElement.Element("Type").Value, true));
            status.Content = statusElement.Element("Text").Value;
            // Same UTC relabelling as elsewhere: only the Ticks of the parsed value are kept, so
            // the clock reading is unchanged and marked as UTC.
            status.DateTime = new DateTime(Convert.ToDateTime(statusElement.Element("DateTime").Value).Ticks, DateTimeKind.Utc);

            // The element is named Gameid, unlike the Game_ID request parameter, and XML names are
            // case-sensitive.
            XElement gameIdNode = statusElement.Element("Gameid");
            if (gameIdNode != null)
                status.GameId = gameIdNode.Value;

            XElement imageNode = statusElement.Element("Image");

            if (imageNode != null)
            {
                status.PictureUrl = imageNode.Value;
            }

            status.Sources = statusElement.Element("Sources").Value;

            XElement commentNode = statusElement.Element("CommentCount");

            // The counts must be integers when present; "12" gives 12, while "12.5" raises
            // FormatException and fails the caller's whole parse.
            if (commentNode != null)
                status.CommentCount = Convert.ToInt32(commentNode.Value);

            XElement rtNode = statusElement.Element("RtCount");

            if (rtNode != null)
                status.RepostCount = Convert.ToInt32(rtNode.Value);
        }

        /// <summary>
        /// Must run after ParseStatus because it branches on status.Type: a Normal status gets an
        /// OnlinePlayer publisher, while any other type treats the publisher as a game and copies
        /// its ID, Title and PhotoUrl into the Game fields, replacing any GameId read from Gameid.
        /// </summary>
        static void ParsePublisher(XElement publisherNode, NorroNexStatus status)
        {
            if (status.Type == StatusType.Normal)
            {
                status.Publisher = ParsePublisher(publisherNode);
            }
            else
            {
                status.GameId = publisherNode.Element("ID").Value;
                status.GameName = publisherNode.Element("Title").Value;
                status.GameImage = publisherNode.Element("PhotoUrl").Value;
                XElement devNode = publisherNode.Element("Developer");
                if (devNode != null)
                    status.GameDeveloper = devNode.Value;
            }
        }

        /// <summary>
        /// Builds an OnlinePlayer from the ID, Account, Title, OnlineState and PhotoUrl elements,
        /// all required; OnlineState must be an integer, which is cast to PlayerState without a
        /// range check.
        /// </summary>
        static OnlinePlayer ParsePublisher(XElement publisherNode)
        {
            OnlinePlayer publisher = new OnlinePlayer(publisherNode.Element("ID").Value, publisherNode.Element("Account").Value, publisherNode.Element("Title").Value);
            publisher.OnlineStates = (PlayerState)Convert.ToInt32(publisherNode.Element("OnlineState").Value);
            publisher.PhotoUrl = publisherNode.Element("PhotoUrl").Value;
            // Level is optional, but when present all four attributes are required. UpgradeRate is
            // parsed with the invariant culture, so "0.5" means one half even where the local
            // decimal separator is a comma, while the integer attributes use the current culture.
            XElement levelNode = publisherNode.Element("Level");
            if (levelNode != null)
            {
                publisher.Level = new PlayerLevel();
                publisher.Level.Value = Convert.ToInt32(levelNode.Attribute("Value").Value);
                publisher.Level.Exp = Convert.ToInt32(levelNode.Attribute("Exp").Value);
                publisher.Level.Upgrade = Convert.ToInt32(levelNode.Attribute("Upgrade").Value);
                publisher.Level.UpgradeRate = Convert.ToSingle(levelNode.Attribute("UpgradeRate").Value, CultureInfo.InvariantCulture);
            }

            XElement badgesNode = publisherNode.Element("Badges");

            if (badgesNode != null)
            {
                // Uses the same attribute mapping as ParseBadgeElement, with Icon becoming
                // ImageUrl, and adds each badge straight to the new publisher's Badges list.
                foreach (XElement badgeNode in badgesNode.Elements("Badge"))
                {
                    Badge p = new Badge();
                    p.Name = badgeNode.Attribute("Name").Value;
                    p.ImageUrl = badgeNode.Attribute("Icon").Value;
                    p.Description = badgeNode.Attribute("Description").Value;
                    publisher.Badges.Add(p);
                }
            }

            return publisher;
        }
    }
}
