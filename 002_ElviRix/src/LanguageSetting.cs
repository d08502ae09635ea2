using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System.Net.NetworkInformation;
using Microsoft.Phone.Net.NetworkInformation;

namespace ElviRix
{
    /// <summary>
    /// The explicit numbers fix each language's integer value, so stored or transmitted numbers
    /// stay valid if members are reordered.
    /// </summary>
    public enum LanguageSetting
    {
        English = 0,
        SimplifiedChinese = 1,
    }
}
