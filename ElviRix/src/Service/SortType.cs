/*
 * Declares two sort values, Asc (0, the default) and Desc.
 */
namespace ElviRix.Service
{
    public enum SortType
    {
        Asc,
        Desc
    }
}
