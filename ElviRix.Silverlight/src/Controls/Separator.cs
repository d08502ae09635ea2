/*
 * A control with no behaviour of its own, drawn entirely by its keyed default style.
 */
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace ElviRix.Silverlight.Controls
{
    public class Separator : Control
    {
        public Separator()
        {
            DefaultStyleKey = typeof(Separator);
        }
    }
}
