// Stand-in for the phone platform's Microsoft.Phone.Tasks.MarketplaceReviewTask: where the phone opens
// the store's review page of this app, this writes that to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Console.WriteLine("[Marketplace] review page of this application");
        }
    }
}
