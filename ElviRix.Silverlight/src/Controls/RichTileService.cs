/*
 * Drives every loaded RichTile from one shared DispatcherTimer. On each tick it picks one enabled
 * tile at random, calls its ChangeState, and parks it in a waiting pool for a few ticks so that
 * tile is not picked again at once. Tiles move among three lists (enabled, frozen and waiting)
 * through Initialize and Finalize, called from the tile's Loaded and Unloaded handlers, and
 * through Freeze and Unfreeze, called from the tile's IsFrozen callback. The timer stops itself
 * once no tile is enabled or waiting, and Initialize or Unfreeze starts it again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace ElviRix.Silverlight.Controls
{
    public static class RichTileService
    {
        #region Private Fields
        /// <summary>
        /// Because OnimerTick tests the counter before decrementing it, a counter of 3 is released
        /// on the fourth tick after the tile changed: the test reads 3, 2, 1, then 0.
        /// </summary>
        private const int               WaitingSteps = 3;
        private static Random           ProbabilisticBehaviorSelector;
        private static DispatcherTimer  _Timer;
        private static List<RichTile>   _EnabledRichTilePool;
        private static List<RichTile>   _FrozenRichTilePool;
        private static List<RichTile>   _WaitingPool;
        #endregion
        #region Static Constructors
        static RichTileService()
        {
            ProbabilisticBehaviorSelector = new Random();
            _Timer = new DispatcherTimer();
            _EnabledRichTilePool = new List<RichTile>();
            _FrozenRichTilePool = new List<RichTile>();
            _WaitingPool = new List<RichTile>();
            _Timer.Tick += new EventHandler(OnimerTick);
        }
        #endregion

        private static void OnimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first so its interval can be reset before it is started again
            // at the end.
            _Timer.Stop();
            for (int i = 0; i < _WaitingPool.Count; i++)
            {
                // Removing an item shifts the later ones down, so i-- makes the loop revisit the
                // same index. A tile frozen while waiting is dropped here without going back to
                // the enabled pool, since Freeze has already put it in the frozen pool.
                if (_WaitingPool[i]._WaittingCounter-- == 0)
                {
                    if (!_WaitingPool[i].IsFrozen)
                    {
                        AddToEnabledPool(_WaitingPool[i]);
                    }
                    RemoveFromWaitingPool(_WaitingPool[i]);
                    i--;
                }
            }
            
            if (_EnabledRichTilePool.Count > 0)
            {
                // The selected tile is removed from the enabled pool last, so selectedIndex still
                // points at it on each earlier line.
                int selectedIndex = ProbabilisticBehaviorSelector.Next(_EnabledRichTilePool.Count);
                _EnabledRichTilePool[selectedIndex].ChangeState();
                _EnabledRichTilePool[selectedIndex]._WaittingCounter = WaitingSteps;
                AddToWaitingPool(_EnabledRichTilePool[selectedIndex]);
                RemoveFromEnabledPool(_EnabledRichTilePool[selectedIndex]);
            }
            else if (_WaitingPool.Count==0)
            {
                // With nothing enabled and nothing waiting, the timer stays stopped; it keeps
                // running while only waiting tiles remain so their counters can run down.
                return;
            }
            // Next(1, 31) gives 1 to 30, so the next tick comes after 100 to 3000 ms in 100 ms
            // steps; for example, 12 gives 1200 ms.
            _Timer.Interval = TimeSpan.FromMilliseconds(ProbabilisticBehaviorSelector.Next(1, 31) * 100);
            _Timer.Start();
        }

        /// <summary>
        /// Called from the tile's Loaded handler; a tile that was frozen before loading goes
        /// straight to the frozen pool.
        /// </summary>
        internal static void Initialize(RichTile tile)
        {
            if (tile == null)
            {
                throw new ArgumentNullException("tile");
            }

            if (tile.IsFrozen)
            {
                AddToFrozenPool(tile);
            }
            else
            {
                AddToEnabledPool(tile);
            }
            RestartTimer();
        }

        /// <summary>
        /// Removes the tile from every pool; the timer is left running and stops on a later tick
        /// once the pools are empty.
        /// </summary>
        internal static void Finalize(RichTile tile)
        {
            RemoveFromEnabledPool(tile);
            RemoveFromFrozenPool(tile);
            RemoveFromWaitingPool(tile);
        }

        private static void RestartTimer()
        {
            // A running timer keeps its current interval; only a stopped timer is started, with a
            // fixed first delay of 1500 ms.
            if (!_Timer.IsEnabled)
            {
                _Timer.Interval = TimeSpan.FromMilliseconds(1500);
                _Timer.Start();
            }
        }

        /// <summary>
        /// Public route to freezing: it only sets the property, and the tile's IsFrozen callback
        /// then calls Freeze.
        /// </summary>
        public static void FreezeRichTile(RichTile tile)
        {
            if (tile == null)
            {
                throw new ArgumentNullException("tile");
            }
            tile.IsFrozen = true;
        }

        public static void UnfreezeRichTile(RichTile tile)
        {
            if (tile == null)
            {
                throw new ArgumentNullException("tile");
            }
            tile.IsFrozen = false;
        }

        /// <summary>
        /// This only takes the tile out of the enabled pool; a waiting tile stays in the waiting
        /// pool until its counter runs out.
        /// </summary>
        internal static void Freeze(RichTile tile)
        {
            AddToFrozenPool(tile);
            RemoveFromEnabledPool(tile);
        }

        /// <summary>
        /// The timer is restarted because it may have stopped while every tile was frozen.
        /// </summary>
        internal static void Unfreeze(RichTile tile)
        {
            AddToEnabledPool(tile);
            RemoveFromFrozenPool(tile);
            RestartTimer();
        }


        #region Group
        public static void FreezeGroup(string group)
        {
            for (int i = 0; i < _EnabledRichTilePool.Count; i++)
            {
                // Each match's IsFrozen change runs Freeze, which removes the tile from this list,
                // hence i--. The !IsFrozen check keeps the loop finite, since setting an unchanged
                // value raises no callback. GroupTag defaults to an empty string, so an empty
                // group name matches every untagged tile.
                if (_EnabledRichTilePool[i].GroupTag == group && !_EnabledRichTilePool[i].IsFrozen)
                {
                    _EnabledRichTilePool[i].IsFrozen = true;
                    i--;
                }
            }
            for (int j = 0; j < _WaitingPool.Count; j++)
            {
                // Frozen tiles stay in the waiting pool, so after j-- the same index is checked
                // again, is now frozen, and is skipped.
                if (_WaitingPool[j].GroupTag == group && !_WaitingPool[j].IsFrozen)
                {
                    _WaitingPool[j].IsFrozen = true;
                    j--;
                }
            }
        }

        public static void UnfreezeGroup(string group)
        {
            for (int i = 0; i < _FrozenRichTilePool.Count; i++)
            {
                // Each change runs Unfreeze, which removes the tile from the frozen pool, hence
                // i--.
                if (_FrozenRichTilePool[i].GroupTag == group && _FrozenRichTilePool[i].IsFrozen)
                {
                    _FrozenRichTilePool[i].IsFrozen = false;
                    i--;
                }
            }
        }
        #endregion

        #region PoolManagement

        /// <summary>
        /// The pool helpers ignore null and keep each tile at most once per list, so repeated calls
        /// have no further effect.
        /// </summary>
        private static void RemoveFromEnabledPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (_EnabledRichTilePool.Contains(tile))
            {
                _EnabledRichTilePool.Remove(tile);
            }
        }
        private static void AddToEnabledPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (!_EnabledRichTilePool.Contains(tile))
            {
                _EnabledRichTilePool.Add(tile);
            }
        }
        private static void RemoveFromFrozenPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (_FrozenRichTilePool.Contains(tile))
            {
                _FrozenRichTilePool.Remove(tile);
            }
        }
        private static void AddToFrozenPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (!_FrozenRichTilePool.Contains(tile))
            {
                _FrozenRichTilePool.Add(tile);
            }
        }
        private static void AddToWaitingPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (!_WaitingPool.Contains(tile))
            {
                _WaitingPool.Add(tile);
            }
        }
        private static void RemoveFromWaitingPool(RichTile tile)
        {
            if (tile == null)
            {
                return;
            }
            if (_WaitingPool.Contains(tile))
            {
                _WaitingPool.Remove(tile);
            }
        }
        #endregion
    }
}
