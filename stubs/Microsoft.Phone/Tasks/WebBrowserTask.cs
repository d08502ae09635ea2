// Stand-in for the phone platform's Microsoft.Phone.Tasks.WebBrowserTask: where the phone opens the
// page in its browser, this writes the address to the console. As the phone's browser takes the
// application's place, PhoneApplicationService raises Deactivated as the page opens, and the game waits
// until the user says on the console that they are back (Enter); then, in the game's next update, on
// its thread, Activated comes with the instance preserved, as when the phone's browser is left.
using System;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("[Web browser] opens " + Uri);
            PhoneApplicationService.Current.OnDeactivated();
            Console.WriteLine("[Web browser] press Enter to go back to the application:");
            Console.ReadLine();
            Resume.InNextUpdate(() => PhoneApplicationService.Current.OnActivated(true));
        }
    }
}
