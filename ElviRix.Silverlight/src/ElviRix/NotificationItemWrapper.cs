/*
 * Wraps a NotificationItem with a Handled flag and keeps copies of its Name and Id.
 */
using System;
using ElviRix.Features;

namespace ElviRix
{
    class NotificationItemWrapper
    {
        NotificationItem _Item;

        /// <summary>
        /// Passing null makes the setter throw before item.Name is read.
        /// </summary>
        public NotificationItemWrapper(NotificationItem item)
        {
            Item = item;

            Name = item.Name;
            Id = item.Id; 
        }

        public NotificationItem Item 
        {
            get { return _Item; }
            // Replacing the item refreshes Name but keeps the Id taken from the item given to the
            // constructor.
            internal set 
            { 
                if (value == null)
                    throw new ArgumentNullException("item");
                
                _Item = value;
                Name = _Item.Name;
            }
        }

        public bool Handled { get; set; }

        public string Name { get; private set; }

        public string Id { get; private set; }
    }
}
