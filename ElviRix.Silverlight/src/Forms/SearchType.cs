/*
 * Two-value enum, internal by default, that selects either Player or Game.
 */
namespace ElviRix.Silverlight.Forms
{
    enum SearchType
    {
        Player,
        Game
    }
}
