/*
 * A toggle button that shows a colour image while checked and a greyscale copy of it while
 * unchecked. Setting OriginalImageSource stores and displays the colour image, and if it is a
 * BitmapImage, subscribes to its download events. When the download completes, the handler builds
 * the grey copy and shows it unless the box is checked. Handlers attached in OnApplyTemplate then
 * swap ImageSource between the two copies on every toggle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Controls
{
    public class ImageCheckBox : ToggleButton
    {
        public ImageCheckBox()
        {
            DefaultStyleKey = typeof(ImageCheckBox);
        }

        public static readonly DependencyProperty ImageSourceProperty =
            DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(ImageCheckBox), null);

        public ImageSource ImageSource
        {
            get { return (ImageSource)GetValue(ImageSourceProperty); }
            set
            {
                SetValue(ImageSourceProperty, value);
            }
        }
        Image img;
        /// <summary>
        /// Null until a BitmapImage download completes, so unchecking before then sets ImageSource
        /// to null.
        /// </summary>
        private ImageSource _GrayImage;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.Checked += new RoutedEventHandler(ImageCheckBox_Checked);
            this.Unchecked += new RoutedEventHandler(ImageCheckBox_Unchecked);
            // Yields null when the template has no element named "img" or it is not an Image.
            this.img = GetTemplateChild("img") as Image;
        }

        private void ImageCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ImageSource = _GrayImage;
        }

        private void ImageCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ImageSource = OriginalImageSource;
        }



        private ImageSource _OriginalImageSource;
        public ImageSource OriginalImageSource
        {
            get
            {
                return _OriginalImageSource;
            }
            set
            {
                // Assigning the same instance again skips re-subscribing and re-displaying.
                if (_OriginalImageSource != value)
                {
                    _OriginalImageSource = value;

                    // Only a BitmapImage gets the download handlers, so other ImageSource types
                    // never get a grey copy.
                    var myBitmap = OriginalImageSource as BitmapImage;
                    if (myBitmap != null)
                    {
                        myBitmap.DownloadCompleted += image_ImageOpened;
                        myBitmap.DownloadFailed += image_ImageFailed;
                    }
                    // The colour image is shown at once and stays until the grey copy replaces it.
                    SetValue(ImageSourceProperty, value);
                }
            }
        }

        void image_ImageFailed(object sender, ExceptionEventArgs e)
        {
        }

        void image_ImageOpened(object sender, System.EventArgs e)
        {
            var myBitmap = sender as BitmapImage;
            if (myBitmap != null)
            {
                // Builds the grey copy from the decoded pixels, which exist only once ImageOpened
                // fires, and then shows it unless the box is checked.
                _GrayImage = new WriteableBitmap(myBitmap).ConvertToGrayscale();
                // IsChecked is a nullable bool, so both false and the indeterminate null state
                // show the grey image.
                if (IsChecked != true)
                    SetValue(ImageSourceProperty, _GrayImage);
            }
        }

    }
}
