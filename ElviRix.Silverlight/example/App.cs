// A host of the SDK's pages, the part a phone app plays, on WPF (compile-only here: WPF runs on
// Windows). Its window holds a PhoneApplicationFrame; it creates the game's session, hands it to
// NorroNexUIManager and opens the game center once the session is open.
using System;
using System.Windows;
using ElviRix;
using ElviRix.Features;
using ElviRix.Silverlight;
using Microsoft.Phone.Controls;

namespace HostExample
{
    public class App : Application
    {
        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow = new Window { Title = "ElviRix", Width = 480, Height = 800, Content = new PhoneApplicationFrame() };
            MainWindow.Show();

            GameSession session = NorroNexGameManager.CreateSession("YOUR_API_SECRET_KEY");
            NorroNexUIManager.Initialize(this, session);
            session.CreateSessionCompleted += (sender, args) =>
                Dispatcher.BeginInvoke(new Action(() => NorroNexUIManager.ShowGameCenter()));
            session.Open();
        }
    }
}
