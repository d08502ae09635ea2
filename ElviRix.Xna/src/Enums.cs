/*
 * Declares shared enums for background styles, dialog results, message box button sets, screen
 * orientation and a playing-or-form game state. ScreenMode is the value the forms test to choose
 * between their landscape and portrait layouts.
 */
namespace ElviRix
{
    public enum BackgroundStyle
    {
        Clip = 0,
        Extension = 1,
        Stretch = 2,
    }

    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7,
    }

    public enum MessageBoxButtons
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    public enum ScreenMode
    {
        Landscape = 0,
        Portrait = 1,
    }

    public enum NorroNexGameState
    {
        Playing = 0,
        Form = 1,
    }
}
