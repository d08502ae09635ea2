namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// An item that a TemplatedListBoxItem shows.
    /// </summary>
    public class LongListSelectorItem
    {
    }
}
