/*
 * Tests the SDK's social features: following, messages, statuses, announcements, notifications,
 * search, photos, locations, social-network sign-in and tasks. Most tests build their players with
 * NewPlayer. Each player gets a session of its own, so two players can act on each other within
 * one test. Every call is started through Await and checked with Succeeds, which puts the error
 * code and message into the failure text. The last tests check refusals. One comes from the SDK
 * itself for an anonymous player, and one comes from the server for a player that is not the
 * session's own.
 */
using System.Linq;
using System.Net.Http;
using ElviRix.Features;
using ElviRix.Service;
using Xunit;
using static ElviRix.Tests.GameServerFixture;

namespace ElviRix.Tests
{
    /// <summary>The SDK's social jobs against the game-server stand-in; each player has a session of their own.</summary>
    public class SocialTests : IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// Each call opens a new session and registers its current player, so the account names
        /// used within a test must differ.
        /// </summary>
        static MyPlayer NewPlayer(string account)
        {
            MyPlayer player = OpenSession().CurrentPlayer;
            SessionTests.Register(player, account);
            return player;
        }

        static void Succeeds(AsyncEventArgs e)
        {
            // The failure message joins code and message, so a refusal can be told apart from an
            // empty message.
            Assert.True(e.Result.ReturnValue, e.Result.ErrorCode + " " + e.Result.ErrorMessage);
        }

        [Fact]
        public void A_followed_player_shows_in_each_list_until_unfollowed()
        {
            MyPlayer ann = NewPlayer("ann"), bob = NewPlayer("bob");
            Succeeds(Await(h => { ann.AddFollowCompleted += h; ann.AddFollow(bob); }));
            // After one side follows, the followed player's FollowState is FollowPlayer.
            Assert.Equal(FollowState.FollowPlayer, bob.FollowState);
            Succeeds(Await(h => { ann.GetMyFollowingsCompleted += h; ann.GetMyFollowings(); }));
            Assert.Equal(bob.ID, ann.MyFollowings.Single().ID);
            Succeeds(Await(h => { bob.GetMyFollowersCompleted += h; bob.GetMyFollowers(); }));
            Assert.Equal(ann.ID, bob.MyFollowers.Single().ID);

            // Following back makes the follow mutual, and the pair then counts as friends.
            Succeeds(Await(h => { bob.AddFollowCompleted += h; bob.AddFollow(ann); }));
            Succeeds(Await(h => { ann.GetMyFriendsCompleted += h; ann.GetMyFriends(); }));
            // MyFirends is the SDK's property name as spelled.
            Assert.Equal(bob.ID, ann.MyFirends.Single().ID);
            Succeeds(Await(h => { bob.CurrentSession.GetOnlinePlayersCompleted += h; bob.CurrentSession.GetOnlinePlayers(); }));
            // The online list as seen from the second player marks the first player as a friend.
            Assert.Equal(FollowState.Friends, bob.CurrentSession.OnlinePlayers.Single(p => p.ID == ann.ID).FollowState);

            // Removing one side of the follow is enough to end the friendship, even though the
            // other side still follows.
            Succeeds(Await(h => { ann.RemoveFollowCompleted += h; ann.RemoveFollow(bob); }));
            Succeeds(Await(h => { ann.GetMyFriendsCompleted += h; ann.GetMyFriends(); }));
            Assert.Empty(ann.MyFirends);
        }

        [Fact]
        public void A_sent_message_is_read_in_the_recipients_thread()
        {
            MyPlayer cat = NewPlayer("cat"), dan = NewPlayer("dan");
            Succeeds(Await(h => { cat.SendMessageCompleted += h; cat.SendMessage(dan, "Hello"); }));

            Succeeds(Await(h => { dan.GetMessageThreadCompleted += h; dan.GetMessageThread(); }));
            MessageThread thread = dan.MessageThread.Single();
            // The thread is listed for the recipient, so ToPlayer is the sender, with one unread
            // message.
            Assert.Equal(cat.ID, thread.ToPlayer.ID);
            Assert.Equal(1, thread.UnreadCount);
            Succeeds(Await(h => { thread.GetMessagesCompleted += h; thread.GetMessages(); }));
            Message message = thread.Messages.Single();
            Assert.Equal("Hello", message.Text);
            // From the recipient's side the message is typed Receive.
            Assert.Equal(MessageType.Receive, message.Type);
        }

        [Fact]
        public void A_status_is_posted_with_its_picture_commented_on_reposted_and_deleted()
        {
            MyPlayer eve = NewPlayer("eve");
            byte[] picture = { 1, 2, 3 };
            MyStatus post = new MyStatus();
            Succeeds(Await(h => { post.UpdateStatusCompleted += h; post.UpdateStatus("A big fish", picture); }));
            Timeline timeline = new Timeline(eve.CurrentSession);
            Succeeds(Await(h => { timeline.HomeTimelineCompleted += h; timeline.HomeTimeline(); }));
            // Single holds because this player has posted nothing else.
            NorroNexStatus status = timeline.Statuses.Single();
            Assert.Equal("A big fish", status.Content);
            XImage image = new XImage(status.PictureUrl);
            // XImage fetches the picture from PictureUrl on its own, so the test polls until Datas
            // is set before comparing bytes.
            WaitFor(() => image.Datas != null);
            Assert.Equal(picture, image.Datas);

            Succeeds(Await(h => { status.CommentCompleted += h; status.Comment("Well done"); }));
            // Repost creates a second status whose Origin is this one; the delete below is checked
            // through it.
            Succeeds(Await(h => { status.RepostCompleted += h; status.Repost("Look at this"); }));
            Succeeds(Await(h => { status.GetCommentsCompleted += h; status.GetComments(); }));
            Assert.Equal("Well done", status.Comments.Statuses.Single().Content);
            Succeeds(Await(h => { status.GetRepostsCompleted += h; status.GetReposts(); }));
            Assert.Equal("Look at this", status.Reposts.Statuses.Single().Content);

            Succeeds(Await(h => { status.DeleteCompleted += h; status.Delete(); }));
            Succeeds(Await(h => { timeline.HomeTimelineCompleted += h; timeline.HomeTimeline(); }));
            NorroNexStatus repost = timeline.Statuses.Single();
            // After the delete, the home timeline holds only the repost, and its Origin is marked
            // deleted.
            Assert.True(repost.Origin.IsDeleted);
        }

        [Fact]
        public void Announcements_read_again_are_listed_once()
        {
            Announcement announcement = new Announcement(OpenSession());
            Succeeds(Await(h => { announcement.GetListCompleted += h; announcement.GetList(); }));
            // Reading the list twice must not duplicate entries: each announcement appears once,
            // in this order.
            Succeeds(Await(h => { announcement.GetListCompleted += h; announcement.GetList(); }));
            Assert.Equal(new[] { "Crazy mode", "Welcome" }, announcement.List.Select(a => a.Title));
        }

        [Fact]
        public void A_notification_is_listed_until_it_is_reset()
        {
            MyPlayer fay = NewPlayer("fay"), gus = NewPlayer("gus");
            Succeeds(Await(h => { fay.SendMessageCompleted += h; fay.SendMessage(gus, "Hi"); }));

            Notification notification = new Notification();
            Succeeds(Await(h => { notification.GetListCompleted += h; notification.GetList(); }));
            // Sending the message gives the recipient exactly one notification, named NewMessage.
            NotificationItem item = notification.List.Single();
            Assert.Equal("NewMessage", item.Name);
            Succeeds(Await(h => { item.ResetCompleted += h; item.Reset(); }));
            Succeeds(Await(h => { notification.GetListCompleted += h; notification.GetList(); }));
            // Reset clears the item, so a fresh read returns an empty list.
            Assert.Empty(notification.List);
        }

        [Fact]
        public void Games_and_players_are_found()
        {
            MyPlayer hal = NewPlayer("hal");
            GameSearch games = new GameSearch(hal.CurrentSession);
            Succeeds(Await(h => { games.SearchCompleted += h; games.Search("card"); }));
            // The query "card" matches exactly one game.
            Assert.Equal("Memory Cards", games.GameList.Single().Name);
            Succeeds(Await(h => { games.GetGameCategoriesCompleted += h; games.GetGameCategories(); }));
            // GameCategories is a static list that GetGameCategories fills; its first entry is
            // arcade.
            Assert.Equal("arcade", GameSearch.GameCategories[0].Name);
            // Listing the arcade category by its ID returns only Fish.
            Succeeds(Await(h => { games.GetGameListCompleted += h; games.GetGameList(GameSearch.GameCategories[0].ID.ToString(), "", ""); }));
            Assert.Equal("Fish", games.GameList.Single().Name);
            Succeeds(Await(h => { games.GetGamesOnDeviceCompleted += h; games.GetGamesOnDevice(); }));
            // Contains is used because the games on the device may include more than Fish.
            Assert.Contains(games.GameList, g => g.Name == "Fish");
            Succeeds(Await(h => { hal.GetMyGamesCompleted += h; hal.GetMyGames(); }));
            Assert.Equal("Fish", hal.MyGames.Single().Name);

            PlayerSearch players = new PlayerSearch(hal.CurrentSession);
            // "HAL" is the title Register gave this account, and the search finds exactly this
            // player.
            Succeeds(Await(h => { players.SearchCompleted += h; players.Search("HAL"); }));
            Assert.Equal(hal.ID, players.PlayerList.Single().ID);
        }

        [Fact]
        public void An_uploaded_photo_is_fetched_back()
        {
            MyPlayer ivy = NewPlayer("ivy");
            byte[] photo = { 137, 80, 78, 71, 9, 8, 7 };
            // The current photo loads in the background. Waiting for it here lets that load finish
            // before the upload starts.
            WaitFor(() => ivy.Photo.Datas != null);
            Succeeds(Await(h => { ivy.UploadPhotoCompleted += h; ivy.UploadPhoto(photo); }));
            Succeeds(Await(h => { ivy.PlayerGetProfileCompleted += h; ivy.GetProfile(); }));
            // Photo is checked for null as well because GetProfile may replace it.
            WaitFor(() => ivy.Photo != null && ivy.Photo.Datas != null);
            Assert.Equal(photo, ivy.Photo.Datas);
        }

        [Fact]
        public void A_stored_location_is_read_back()
        {
            MyPlayer jay = NewPlayer("jay");
            // The coordinates are passed and read back as strings, so they are compared as text.
            Succeeds(Await(h => { jay.UploadLocationCompleted += h; jay.UploadLocation("121.5", "25.0", "Harbour", "Fishing"); }));
            Succeeds(Await(h => { jay.GetLocationCompleted += h; jay.GetLocation(); }));
            Assert.Equal("121.5", jay.MyLocation.Longitude);
            Assert.Equal("Harbour", jay.MyLocation.SiteName);
        }

        [Fact]
        public void A_player_signs_in_through_a_social_network_and_posts_there()
        {
            GameSession session = OpenSession();
            Succeeds(Await(h => { session.GetSocialProvidersCompleted += h; session.GetSocialProviders(); }));
            SNSProvider network = session.SNSProviders.Single();
            // As the sign-in page does: a fresh token of the session's opens the network's login.
            session.ResetSocialLoginToken();
            using (HttpClient browser = new HttpClient())
            {
                // The login page is fetched the way a browser would, with the session's token in
                // the query. Blocking on Result keeps the test synchronous.
                Assert.Contains("Login:Success", browser.GetStringAsync(network.LoginUrl + "?Token=" + session.SocialLoginToken).Result);
            }

            MyPlayer player = new MyPlayer(session);
            // SocialLogin on a new player for the same session completes the sign-in that the page
            // request started.
            Succeeds(Await(h => { player.SocialLoginCompleted += h; player.SocialLogin(); }));
            Assert.Equal(PlayerType.Social, player.Type);
            Assert.Equal(network.Name, session.SocialLoginProviderName);
            // GetSNSContract gives the network-specific contract, so this status goes to the
            // social network.
            MyStatus post = new MyStatus(player.GetSNSContract(network));
            Succeeds(Await(h => { post.UpdateStatusCompleted += h; post.UpdateStatus("Shared"); }));
        }

        [Fact]
        public void A_task_is_accomplished_by_earning_its_achievement()
        {
            MyPlayer lee = NewPlayer("lee");
            // Task is the SDK's type from the imported namespaces; System.Threading.Tasks is not
            // imported in this file.
            Task task = new Task();
            Succeeds(Await(h => { task.GetActivatedTaskCompleted += h; task.GetActivatedTask(); }));
            Assert.Equal("FirstGame", task.ActivatedTask.Single().Name);
            Achievement achievement = new Achievement(lee.CurrentSession, "FIRST_GAME");
            // Awarding FIRST_GAME is what moves the activated FirstGame task into the finished
            // list.
            Succeeds(Await(h => { achievement.AwardCompleted += h; achievement.Award(); }));
            Succeeds(Await(h => { task.GetFinishedTaskCompleted += h; task.GetFinishedTask(); }));
            Assert.Equal(TaskState.Finished, task.FinishedTask.Single().State);
        }

        [Fact]
        public void An_anonymous_player_is_refused_where_the_SDK_checks()
        {
            MyPlayer guest = OpenSession().CurrentPlayer;
            MyStatus post = new MyStatus();
            // For an anonymous player, posting a status is refused with
            // ErrorResult.ERR_NEED_LOGIN, while following is refused with a code from ErrorCodes.
            // The two checks report through separate code sets.
            Assert.Equal(ErrorResult.ERR_NEED_LOGIN, Await(h => { post.UpdateStatusCompleted += h; post.UpdateStatus("Hi"); }).Result.ErrorCode);
            Assert.Equal(ErrorCodes.OnlyAccessedByAnonymousPlayer, Await(h => { guest.AddFollowCompleted += h; guest.AddFollow(new OnlinePlayer("1", "one")); }).Result.ErrorCode);
        }

        [Fact]
        public void A_success_after_an_Error_reply_reads_as_success()
        {
            MyPlayer kim = NewPlayer("kim");
            Player nobody = new OnlinePlayer("nobody", "nobody");
            // A player built by hand rather than taken from a session is refused with 1011.
            Assert.Equal(1011, Await(h => { nobody.GetMyFriendsCompleted += h; nobody.GetMyFriends(); }).Result.ErrorCode);
            // A later call by a registered player must still read as a success after that Error
            // reply.
            Succeeds(Await(h => { kim.GetMyFriendsCompleted += h; kim.GetMyFriends(); }));
        }
    }
}
