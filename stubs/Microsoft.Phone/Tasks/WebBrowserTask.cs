// Stand-in for the phone platform's Microsoft.Phone.Tasks.WebBrowserTask: where the phone opens the
// page in its browser, this writes the address to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
            Console.WriteLine("[Web browser] opens " + Uri);
        }
    }
}
