// Stand-in for the phone platform's Microsoft.Phone.Tasks.EmailComposeTask: where the phone opens a
// new e-mail, this writes what the e-mail would hold to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public class EmailComposeTask
    {
        public string Body { get; set; }

        public void Show()
        {
            Console.WriteLine("[E-mail] " + Body);
        }
    }
}
