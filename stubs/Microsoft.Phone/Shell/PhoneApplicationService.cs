// Stand-in for the phone platform's Microsoft.Phone.Shell.PhoneApplicationService: the application's
// lifetime service. State lives as long as the process, as the phone keeps it while the app is
// suspended; Closing is raised when the process exits, as the phone raises it when the app closes.
// Deactivated and Activated come from the tasks' stand-ins that show the phone's own screens in the
// application's place (WebBrowserTask).
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Shell
{
    public enum StartupMode { Launch, Activate }

    public enum IdleDetectionMode { Enabled, Disabled }

    public class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved)
        {
            IsApplicationInstancePreserved = isApplicationInstancePreserved;
        }

        public bool IsApplicationInstancePreserved { get; private set; }
    }

    public class DeactivatedEventArgs : EventArgs { }

    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        static readonly PhoneApplicationService current = new PhoneApplicationService();

        PhoneApplicationService()
        {
            State = new Dictionary<string, object>();
            StartupMode = StartupMode.Launch;
            UserIdleDetectionMode = IdleDetectionMode.Enabled;
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { if (Closing != null) Closing(this, new ClosingEventArgs()); };
        }

        public static PhoneApplicationService Current { get { return current; } }

        public IDictionary<string, object> State { get; private set; }

        public StartupMode StartupMode { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnDeactivated()
        {
            if (Deactivated != null)
            {
                Deactivated(this, new DeactivatedEventArgs());
            }
        }

        internal void OnActivated(bool isApplicationInstancePreserved)
        {
            // The app now runs again from an activation, not a launch.
            StartupMode = StartupMode.Activate;
            if (Activated != null)
            {
                Activated(this, new ActivatedEventArgs(isApplicationInstancePreserved));
            }
        }
    }
}
