/*
 * Holds a size as a length along an orientation (Direct) and a length across it (Indirect), with
 * Width and Height mapped onto those two values by the orientation. For Horizontal, Width is
 * Direct and Height is Indirect; for Vertical they swap, so new OrientedSize(Vertical, 10, 20)
 * stores Direct 20 and Indirect 10.
 */
using System.Windows.Controls;

namespace ElviRix.Silverlight.Controls
{
    struct OrientedSize
    {
        /// <summary>
        /// Set only by the constructor, so the mapping of Width and Height fixed there does not
        /// change later.
        /// </summary>
        private Orientation _orientation;
        private double _direct;
        private double _indirect;

        public Orientation Orientation
        {
            get
            {
                return _orientation;
            }
        }

        public double Direct
        {
            get
            {
                return _direct;
            }
            set
            {
                _direct = value;
            }
        }

        public double Indirect
        {
            get
            {
                return _indirect;
            }
            set
            {
                _indirect = value;
            }
        }

        public double Width
        {
            get
            {
                return (_orientation == System.Windows.Controls.Orientation.Horizontal) ? _direct : _indirect;
            }
            set
            {
                if (_orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    _direct = value;
                }
                else
                {
                    _indirect = value;
                }
            }
        }

        public double Height
        {
            get
            {
                return (_orientation == System.Windows.Controls.Orientation.Horizontal) ? _indirect : _direct;
            }
            set
            {
                if (_orientation == System.Windows.Controls.Orientation.Horizontal)
                {
                    _indirect = value;
                }
                else
                {
                    _direct = value;
                }
            }
        }

        public OrientedSize(Orientation orientation)
            : this(orientation, 0.0, 0.0)
        {
        }

        public OrientedSize(Orientation orientation, double width, double height)
        {
            _orientation = orientation;
            // A struct constructor must assign every field before it can call the struct's own
            // property setters; these zeroes are then overwritten through Width and Height.
            _direct = 0.0;
            _indirect = 0.0;
            Width = width;
            Height = height;
        }
    }
}
