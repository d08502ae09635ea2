using System.Windows.Controls;
using System.Windows.Media;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// An interface for the button base system to discover, 
    /// instead of checking for buttons, image buttons, and
    /// button bases explicitly.
    /// </summary>
    public interface IButtonBase
    {
        /// <summary>
        /// Layout, image and size settings that any button implementing this must expose.
        /// </summary>
        Orientation Orientation { get; set; }
        Stretch Stretch { get; set; }
        ImageSource ImageSource { get; set; }
        double ButtonWidth { get; set; }
        double ButtonHeight { get; set; }
    }
}
