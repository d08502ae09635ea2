using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ElviRix.Features;
using Xunit;

namespace ElviRix.Tests
{
    /// <summary>
    /// Runs the game-server stand-in (stubs/GameServer, serving the games of its games.xml) in
    /// this process on a free port, and points the SDK at it through its settings ELVIRIX_SERVER
    /// and ELVIRIX_AES_KEY. A test class takes it with IClassFixture&lt;GameServerFixture&gt; and
    /// shares one fresh server among its tests. OpenSession opens a session of a game for an
    /// anonymous player, as a game does at its start; WaitFor waits for what the SDK fills in on
    /// its own; Await starts an SDK call and waits for the completion event it subscribes to:
    /// <code>AsyncEventArgs e = GameServerFixture.Await(h => { board.GetHighScoresCompleted += h; board.GetHighScores(); });</code>
    /// </summary>
    public sealed class GameServerFixture : IDisposable
    {
        public const string FishSecretKey = "YOUR_API_SECRET_KEY";

        public GameServerFixture()
        {
            Server = new GameServer.Server(FreePort());
            Server.Start();
            Environment.SetEnvironmentVariable("ELVIRIX_SERVER", Server.Address);
            Environment.SetEnvironmentVariable("ELVIRIX_AES_KEY", "0123456789abcdef");
        }

        public GameServer.Server Server { get; private set; }

        public void Dispose()
        {
            Server.Stop();
        }

        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static AsyncEventArgs Await(Action<AsyncEventHandler> start)
        {
            TaskCompletionSource<AsyncEventArgs> done = new TaskCompletionSource<AsyncEventArgs>();
            start((sender, e) => done.TrySetResult(e));
            Assert.True(done.Task.Wait(TimeSpan.FromSeconds(10)), "The SDK call did not complete.");
            return done.Task.Result;
        }

        /// <summary>Waits up to 5 s for what the SDK fills in on its own, such as a downloaded image.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 50 && !condition(); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(condition());
        }

        /// <summary>Forgets the stored account, then creates and opens the game's session.</summary>
        public static GameSession OpenSession(string secretKey = FishSecretKey)
        {
            Global.Settings.SetValue("AccountName", "");
            Global.Settings.SetValue("PlayerType", "Anonymous");
            GameSession session = NorroNexGameManager.CreateSession(secretKey);
            AsyncEventArgs e = Await(h => { session.CreateSessionCompleted += h; session.Open(); });
            Assert.True(e.Result.ReturnValue, e.Result.ErrorMessage);
            return session;
        }
    }
}
