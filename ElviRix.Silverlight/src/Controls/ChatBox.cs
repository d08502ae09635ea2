/*
 * A TextBox that recolours two parts of its template on focus changes. The "triangle" path and the
 * "EnabledBorder" border turn white while it has focus and opaque grey (RGB 195, 195, 195) after
 * focus leaves. Both handlers run the base handler first, look the parts up by name each time and
 * assign new brushes, which replace the brushes the template set.
 */
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows;

namespace ElviRix.Silverlight.Controls
{
    public class ChatBox : TextBox
    {
        public ChatBox()
        {
            // Makes the control take the ChatBox style, whose template holds the two named parts
            // the focus handlers look up.
            this.DefaultStyleKey = typeof(ChatBox);
        }
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            base.OnGotFocus(e);
            Path path = this.GetTemplateChild("triangle") as Path;

            path.Fill = new SolidColorBrush(Colors.White);
            Border border = this.GetTemplateChild("EnabledBorder") as Border;
            border.Background = new SolidColorBrush(Colors.White);
            border.BorderBrush = new SolidColorBrush(Colors.White);
        }
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            base.OnLostFocus(e);
            Path path = this.GetTemplateChild("triangle") as Path;

            path.Fill = new SolidColorBrush(Color.FromArgb(255, 195, 195, 195));
            Border border = this.GetTemplateChild("EnabledBorder") as Border;
            border.Background = new SolidColorBrush(Color.FromArgb(255, 195, 195, 195));
            border.BorderBrush = new SolidColorBrush(Color.FromArgb(255, 195, 195, 195));
        }
    }
}
