using ElviRix.Features;
using ElviRix.Silverlight.Controls;

namespace ElviRix
{
    /// <summary>
    /// Shows a notification taken from the queue and marks it as seen on the server. One with a
    /// pop-up opens a NotificationMessageBox, unless the player turned that kind off in the
    /// settings; one without shows its title as a toast. Accepting either runs the notification's
    /// arguments.
    /// </summary>
    internal static class NorroNexNotificationParser
    {
        internal static void Parse(NotificationItem item)
        {
            item.Reset();

            bool showBox = item.Name == NotificationName.LevelUp ? NorroNexGuide.ShowLevelUpMessageBox : NorroNexGuide.ShowNotificationMessageBox;
            if (item.Popup == null || !showBox)
            {
                ToastPrompt toast = new ToastPrompt { Message = item.Popup == null ? item.Title : item.Popup.Title };
                toast.Completed += (s, e) =>
                {
                    if (e.PopUpResult == PopUpResult.Ok)
                        NorroNexArgumentsPaser.Parse(item.Arguments);
                };
                toast.Show();
                return;
            }

            NotificationMessageBox box = new NotificationMessageBox { Title = item.Popup.Title, Message = item.Popup.Notification };
            box.Closed += (s, e) =>
            {
                if (e.NotificationMessageBoxResult == NotificationMessageBoxResult.OK)
                    NorroNexArgumentsPaser.Parse(item.Arguments);
            };
            box.Show();
        }
    }
}
