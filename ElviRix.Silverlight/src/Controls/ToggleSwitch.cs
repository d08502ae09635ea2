using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// An on/off switch of the settings page, under its header (its content).
    /// </summary>
    public class ToggleSwitch : CheckBox
    {
    }
}
