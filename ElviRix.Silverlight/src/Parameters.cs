using System.Windows.Media;

namespace ElviRix.Silverlight
{
    /// <summary>
    /// Values the pages share: the background they show and the name of the game.
    /// </summary>
    public class Parameters
    {
        public ImageSource Background { get; set; }

        public string GameName { get; set; }
    }
}
