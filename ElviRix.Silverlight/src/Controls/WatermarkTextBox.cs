using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// The text box of the login, search and status pages.
    /// </summary>
    public class WatermarkTextBox : TextBox
    {
    }
}
