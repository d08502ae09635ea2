/*
 * Builds a three-by-three grid of FlipTileItems from the first nine pictures of ItemsSource. When
 * the source holds more pictures than tiles, a three-second timer starts, and each tick turns a
 * randomly chosen tile over to the picture at _Next. Setting ItemsSource again stops the timer,
 * rebuilds the tiles and restarts the cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;

namespace ElviRix.Silverlight.Controls
{
    /// <summary>
    /// A wall of pictures: up to nine FlipTileItems in a square, one of which turns over every few
    /// seconds to show the next picture of ItemsSource.
    /// </summary>
    public class FlipTile : UniformGrid
    {
        private const int MaxItems = 9;
        private IEnumerable<ImageSource> _ItemsSource;
        private readonly DispatcherTimer _Timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        private readonly Random _Random = new Random();
        private int _Next;

        public FlipTile()
        {
            Rows = 3;
            Columns = 3;
            _Timer.Tick += (s, e) => FlipOne();
        }

        public IEnumerable<ImageSource> ItemsSource
        {
            get { return _ItemsSource; }
            set
            {
                _ItemsSource = value;
                _Timer.Stop();
                Children.Clear();
                if (value == null)
                {
                    return;
                }
                foreach (var image in value.Take(MaxItems))
                {
                    var item = new FlipTileItem();
                    item.SetFrontImage(image);
                    Children.Add(item);
                }
                // _Next starts just past the pictures already on tiles, so the first flip shows
                // one not yet seen.
                _Next = Children.Count;
                // With nine or fewer pictures, every one is already on a tile, so the timer stays
                // off.
                if (value.Count() > Children.Count)
                {
                    _Timer.Start();
                }
            }
        }

        private void FlipOne()
        {
            var images = _ItemsSource.ToList();
            var item = (FlipTileItem)Children[_Random.Next(Children.Count)];
            // The modulo wraps the cycle round the source: with 12 pictures, _Next runs 9, 10 and
            // 11, and then 12 % 12 gives picture 0.
            item.SetReverseImage(images[_Next % images.Count]);
            item.Flip();
            _Next++;
        }
    }
}
