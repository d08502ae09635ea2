/*
 * Full-screen picture viewer that loads the image at the static _UriSource and supports pinch
 * zoom, drag panning, double-tap reset and saving a snapshot to the media library. TotalImageScale
 * and ImagePosition hold the view state. They are pushed into the image's RenderTransform, a
 * TransformGroup whose first child must be a ScaleTransform and whose second must be a
 * TranslateTransform. Each pinch step turns the gesture's cumulative ratio into an incremental
 * factor and a translation that keeps the image under the fingers. The position is then clamped so
 * the image always covers its own layout box. The Uri is written to page State when leaving and
 * read back on arrival if the static field is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using ElviRix.Silverlight.Controls;

using System.IO;
using Microsoft.Xna.Framework.Media;
using ElviRix.Silverlight.Utility;
using System;
using ElviRix.Silverlight.Controls.Toolkit;

namespace ElviRix.Silverlight.Forms
{
    public partial class PictureViewPage : PhoneApplicationPage
    {
        /// <summary>
        /// Upper bound for TotalImageScale enforced by IsScaleValid; the lower bound there is 1.
        /// </summary>
        private const double MAX_IMAGE_ZOOM = 5;

        /// <summary>
        /// Static, so it outlives any single page instance; Activated can refill it from page
        /// State.
        /// </summary>
        internal static Uri _UriSource;

        /// <summary>
        /// Touch positions from the previous accepted pinch step, relative to the image.
        /// </summary>
        private Point _oldFinger1;
        private Point _oldFinger2;
        /// <summary>
        /// DistanceRatio seen at the previous accepted step; it is reset to 1 when a pinch starts.
        /// </summary>
        private double _oldScaleFactor;

        public PictureViewPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Cumulative zoom. Pinch steps multiply it, IsScaleValid keeps it within 1 to
        /// MAX_IMAGE_ZOOM, and a double tap resets it to 1.
        /// </summary>
        private double TotalImageScale = 1d;
        /// <summary>
        /// Translation of the image. UpdateImagePosition keeps each coordinate at or below 0 and no
        /// smaller than the extra size added by zooming.
        /// </summary>
        private Point ImagePosition = new Point(0, 0);

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // State is read only when the static Uri is empty, so a Uri already set takes
            // precedence over the saved one.
            if (_UriSource == null)
            {
                Activated();
            }
            if (_UriSource != null)
            {
                // When no Uri is known, no source is assigned and the image stays empty.
                _Image.Source = new BitmapImage(_UriSource);
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            Deactivated();
        }

        private void SaveMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The returned WriteableBitmap holds a render of _Image, which is then
                // JPEG-encoded into the memory stream.
                WriteableBitmap snapshot = ScreenShot.Render(_Image);
                MemoryStream stream = new MemoryStream();
                // The snapshot is encoded at the image's layout size, at quality 100. The file name
                // is the local time as text.
                snapshot.SaveJpeg(stream, (int)_Image.ActualWidth, (int)_Image.ActualHeight, 0, 100);
                MediaLibrary lib = new MediaLibrary();
                Picture pic = lib.SavePicture(DateTime.Now.ToString(), stream.GetBuffer());
                // A null Picture and any exception thrown during capture, encoding or saving both
                // end in the same failure toast.
                if (pic != null)
                {
                    ToastPrompt toast = new ToastPrompt();
                    toast.Message = ElviRix.Silverlight.LanguageResources.AppResources.PictureViewPage_SaveSucceedText;
                    toast.Show();
                }
                else
                {
                    ToastPrompt toast = new ToastPrompt();
                    toast.Message = ElviRix.Silverlight.LanguageResources.AppResources.PictureViewPage_SaveFailedText;
                    toast.Show();
                }
            }
            catch
            {
                ToastPrompt toast = new ToastPrompt();
                toast.Message = ElviRix.Silverlight.LanguageResources.AppResources.PictureViewPage_SaveFailedText;
                toast.Show();
            }
        }
        #region 缩放移动图片
        private void GestureListener_PinchStarted(object sender, PinchStartedGestureEventArgs e)
        {
            _oldFinger1 = e.GetPosition(_Image, 0);
            _oldFinger2 = e.GetPosition(_Image, 1);
            // DistanceRatio is measured from the start of the pinch, so storing the last ratio
            // lets each delta be turned into a step-to-step factor.
            _oldScaleFactor = 1;
        }

        private void GestureListener_PinchDelta(object sender, PinchGestureEventArgs e)
        {
            // Example: the last ratio was 1.2 and it is now 1.5, so scaleFactor is 1.25 and a
            // TotalImageScale of 2 becomes 2.5.
            double scaleFactor = e.DistanceRatio / _oldScaleFactor;
            if (!IsScaleValid(scaleFactor))
            {
                // Returning before the stored fingers and ratio are updated means the next delta
                // is measured against the last accepted step.
                return;
            }

            Point currentFinger1 = e.GetPosition(_Image, 0);
            Point currentFinger2 = e.GetPosition(_Image, 1);

            Point trans = GetTranslationDelta(
                currentFinger1,
                currentFinger2,
                _oldFinger1,
                _oldFinger2,
                ImagePosition,
                scaleFactor);

            _oldFinger1 = currentFinger1;
            _oldFinger2 = currentFinger2;
            _oldScaleFactor = e.DistanceRatio;

            // Scale is applied before the position so that the clamping in UpdateImagePosition
            // uses the new scale.
            UpdateImageScale(scaleFactor);
            UpdateImagePosition(trans);
        }

        private void GestureListener_DragDelta(object sender, DragDeltaGestureEventArgs e)
        {
            Point translateDelta = new Point(e.HorizontalChange, e.VerticalChange);
            // With scaleDelta 1, IsDragValid rejects the whole drag if either axis would cross an
            // edge, whereas a pinch clamps instead.
            if (IsDragValid(1, translateDelta))
            {
                UpdateImagePosition(translateDelta);
            }
        }

        private void GestureListener_DoubleTap(object sender, ElviRix.Silverlight.Controls.Toolkit.GestureEventArgs e)
        {
            ResetImagePosition();
        }

        /// <summary>
        /// For each finger, the image origin's previous offset from that finger is scaled and
        /// re-anchored at the finger's new position. The two results are averaged and the
        /// difference from the current origin is returned. Example: origin (0,0), fingers moving
        /// from (100,100) to (110,110) and from (200,200) to (210,210), factor 1: both new origins
        /// are (10,10), so the delta is (10,10).
        /// </summary>
        private Point GetTranslationDelta(Point currentFinger1, Point currentFinger2, Point oldFinger1, Point oldFinger2, Point currentPosition, double scaleFactor)
        {
            Point newPos1 = new Point(
                currentFinger1.X + (currentPosition.X - oldFinger1.X) * scaleFactor,
                currentFinger1.Y + (currentPosition.Y - oldFinger1.Y) * scaleFactor);

            Point newPos2 = new Point(
                currentFinger2.X + (currentPosition.X - oldFinger2.X) * scaleFactor,
                currentFinger2.Y + (currentPosition.Y - oldFinger2.Y) * scaleFactor);

            Point newPos = new Point(
                (newPos1.X + newPos2.X) / 2,
                (newPos1.Y + newPos2.Y) / 2);

            return new Point(
               newPos.X - currentPosition.X,
               newPos.Y - currentPosition.Y);
        }

        private void UpdateImageScale(double scaleFactor)
        {
            // Multiplying makes successive pinch steps compound, rather than replacing the scale.
            TotalImageScale *= scaleFactor;
            ApplyScale();
        }

        // Apply scale transformation to the UI
        private void ApplyScale()
        {
            ((ScaleTransform)((TransformGroup)_Image.RenderTransform).Children[0]).ScaleX = TotalImageScale;
            ((ScaleTransform)((TransformGroup)_Image.RenderTransform).Children[0]).ScaleY = TotalImageScale;
        }

        /// <summary>
        /// The delta is applied first and then clamped. Each coordinate is capped at 0 so the
        /// top-left edge cannot move inward, and the scaled size plus the offset must reach at
        /// least the unscaled size. Example: width 400 at scale 2 allows X from -400 to 0.
        /// </summary>
        private void UpdateImagePosition(Point delta)
        {
            Point newPosition = new Point(ImagePosition.X + delta.X, ImagePosition.Y + delta.Y);
            if (newPosition.X > 0)
            {
                newPosition.X = 0;
            }

            if (newPosition.Y > 0)
            {
                newPosition.Y = 0;
            }

            if (_Image.ActualWidth * TotalImageScale + newPosition.X < _Image.ActualWidth)
            {
                newPosition.X = (_Image.ActualWidth) - (_Image.ActualWidth * TotalImageScale);
            }

            if (_Image.ActualHeight * TotalImageScale + newPosition.Y < _Image.ActualHeight)
            {
                newPosition.Y = _Image.ActualHeight - _Image.ActualHeight * TotalImageScale;
            }

            ImagePosition = newPosition;
            ApplyPosition();
        }

        /// <summary>
        /// Children[1] of the TransformGroup must be a TranslateTransform, or the cast throws.
        /// </summary>
        private void ApplyPosition()
        {
            ((TranslateTransform)((TransformGroup)_Image.RenderTransform).Children[1]).X = ImagePosition.X;
            ((TranslateTransform)((TransformGroup)_Image.RenderTransform).Children[1]).Y = ImagePosition.Y;
        }

        private void ResetImagePosition()
        {
            // A double tap returns to scale 1 at the origin and pushes both values to the
            // transforms.
            TotalImageScale = 1;
            ImagePosition = new Point(0, 0);
            ApplyScale();
            ApplyPosition();
        }

        private bool IsDragValid(double scaleDelta, Point translateDelta)
        {
            // The same bounds as UpdateImagePosition, checked without clamping. Example: width
            // 400, scale 2 and X at -390 reject a drag of -20, because 800 - 410 is less than 400.
            if (ImagePosition.X + translateDelta.X > 0 || ImagePosition.Y + translateDelta.Y > 0)
            {
                return false;
            }

            if (_Image.ActualWidth * TotalImageScale * scaleDelta + (ImagePosition.X + translateDelta.X) < _Image.ActualWidth)
            {
                return false;
            }

            if (_Image.ActualHeight * TotalImageScale * scaleDelta + (ImagePosition.Y + translateDelta.Y) < _Image.ActualHeight)
            {
                return false;
            }

            return true;
        }

        private bool IsScaleValid(double scaleDelta)
        {
            // Both bounds are inclusive, so a total scale of exactly 1 or exactly 5 is accepted.
            return (TotalImageScale * scaleDelta >= 1 && TotalImageScale * scaleDelta <= PictureViewPage.MAX_IMAGE_ZOOM);
        }
        #endregion

        #region 页面转场方法
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            Utility.PageNavigationEffect.BeginNavigatedToEffect(this);
        }

        private void PhoneApplicationPage_Unloaded(object sender, RoutedEventArgs e)
        {
            Utility.PageNavigationEffect.BeginNavigatedFromEffect(this);
        }
        #endregion
        private void Deactivated()
        {
            // The Uri is saved only when NorroNexGuide.CheckSession() is true; otherwise nothing
            // is stored for the next arrival.
            if (NorroNexGuide.CheckSession())
            {
                this.State["UriSource"] = _UriSource.AbsoluteUri;
            }
        }

        private void Activated()
        {
            // Both a valid session and the "UriSource" key are needed; the stored string must
            // parse as an absolute Uri.
            if (NorroNexGuide.CheckSession() && this.State.ContainsKey("UriSource"))
            {
                string uri = (string)this.State["UriSource"];
                _UriSource = new Uri(uri, UriKind.Absolute);
            }
        }

        private void _Image_ImageOpened(object sender, RoutedEventArgs e)
        {
            // The first app bar menu item is enabled only once the image has opened and disabled
            // if loading fails; the Count check avoids indexing an empty list.
            if (this.AppBar.MenuItems.Count > 0)
            {
                this.AppBar.MenuItems[0].IsEnabled = true;
            }
        }

        private void _Image_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            if (this.AppBar.MenuItems.Count > 0)
            {
                this.AppBar.MenuItems[0].IsEnabled = false;
            }
        }
    }
}
