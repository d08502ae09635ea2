// Stand-in for the phone platform's Microsoft.Phone.Tasks.SmsComposeTask: where the phone opens a
// new text message, this writes what the message would hold to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public class SmsComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[SMS] " + Body);
        }
    }
}
