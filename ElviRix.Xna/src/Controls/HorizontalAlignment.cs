/*
 * Declares three horizontal alignment values, numbered 0 to 2 from left to right.
 */
namespace ElviRix.Controls
{
    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
