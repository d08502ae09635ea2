using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// The password box of the login page; Text is the password typed, which it hides.
    /// </summary>
    public class WatermarkPasswordBox : ContentControl
    {
        readonly PasswordBox _PasswordBox = new PasswordBox();

        public WatermarkPasswordBox()
        {
            Content = _PasswordBox;
        }

        public string Text
        {
            get { return _PasswordBox.Password; }
            set { _PasswordBox.Password = value; }
        }
    }
}
