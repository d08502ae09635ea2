/*
 * Declares read-only Offset, Size and CanNext members for paged data.
 */
namespace ElviRix.Features
{
    public interface IPaging
    {
        int Offset { get; }

        int Size { get; }

        bool CanNext { get; }
    }
}
