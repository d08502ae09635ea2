/*
 * A ToggleButtonBase whose look comes from the default style keyed to RoundToggleButton.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    public class RoundToggleButton : ToggleButtonBase
    {
        public RoundToggleButton()
        {
            DefaultStyleKey = typeof(RoundToggleButton);
        }
    }
}
