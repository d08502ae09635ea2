/*
 * Holds a bindable list of players in which Add and Insert go through InsertItem, which silently
 * drops a player whose ID is already present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ElviRix.Features;

namespace ElviRix.Silverlight
{
    class FriendCache : ObservableCollection<Player>
    {
        #region Methods

        public FriendCache() : base() { }

        public FriendCache(IEnumerable<Player> collection) : base(collection) { }

        public FriendCache(List<Player> list) : base(list) { }

        protected override void InsertItem(int index, Player item)
        {
            if (this.HasExist(item)) return;

            base.InsertItem(index, item);
        }

        bool HasExist(Player player)
        {
            // For null, this checks whether a null is already stored, so only one null is kept.
            // Otherwise players match by ID, not by reference.
            if (player == null) return this.Items.Contains(player);

            var _player = this.Items.FirstOrDefault(p => p.ID == player.ID);

            if (_player != null)
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
