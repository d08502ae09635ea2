/*
 * Internal enums naming visual states for rich tiles, flip tile items and leaderboard list boxes,
 * plus two template part names grouped in ButtonBaseConstants.
 */
using System.Windows;
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    internal enum RichTileState
    {
        Expanded,
        SemiExpanded,
        Collapsed,
        Flipped
    }

    internal enum FlipTileItemState
    {
        Expanded,
        Flipped
    }

    internal enum LeaderboardListBoxState
    {
        Default,
        Down,
        RaiseOrDrop,
        Up
    }

    internal struct ButtonBaseConstants
    {
        public const string OpacityImageBrushName = "OpacityImageBrush";
        public const string ContentBodyName = "ContentBody";
    }
}
