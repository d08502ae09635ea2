using System.Windows.Controls.Primitives;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// Base of the toggle buttons whose look comes from the theme.
    /// </summary>
    public class ToggleButtonBase : ToggleButton
    {
    }
}
