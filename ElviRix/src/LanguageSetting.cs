/*
 * Declares two language values with explicit values 0 and 1.
 */
using System.Windows;
using Microsoft.Xna.Framework;
using System.Net.NetworkInformation;

namespace ElviRix
{
    public enum LanguageSetting
    {
        English = 0,
        SimplifiedChinese = 1,
    }
}
