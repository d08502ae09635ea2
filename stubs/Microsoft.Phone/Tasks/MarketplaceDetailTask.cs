// Stand-in for the phone platform's Microsoft.Phone.Tasks marketplace launcher: where the phone opens
// the store's page, this writes what it would show to the console.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType { Applications }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Console.WriteLine("[Marketplace] details of " + ContentType + " " + ContentIdentifier);
        }
    }
}
