/*
 * Shows an image as its original source while IsValid is true and as a copy made by
 * ConvertToGrayscale while it is false. Setting Source records the original, unhooks the previous
 * BitmapImage and calls BeginLoadImage, which Loaded also calls, because the work needs both the
 * template's "_Image" part and a BitmapImage. When the bitmap's download completes, the copy is
 * built and the part shows whichever source matches IsValid. After that, a change to IsValid just
 * swaps the two sources.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ElviRix.Silverlight.Utility;

namespace ElviRix.Silverlight.Controls
{
    public class SaturationImage : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(SaturationImage), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register("IsValid", typeof(bool), typeof(SaturationImage), new PropertyMetadata(true, OnIsValidChanged));

        /// <summary>
        /// Template part found in OnApplyTemplate; until it exists, BeginLoadImage returns without
        /// doing anything.
        /// </summary>
        private Image _Image;
        /// <summary>
        /// True once BeginLoadImage has hooked the current bitmap; RegisterEvent clears it for each
        /// new Source.
        /// </summary>
        private bool _LoadedImage;
        /// <summary>
        /// The Source as a BitmapImage, or null when Source is another ImageSource type, in which
        /// case no converted copy is built for it.
        /// </summary>
        private BitmapImage _BitmapImage;
        private ImageSource _OriginalSource;
        /// <summary>
        /// Null until a download first completes; OnIsValidChanged does nothing while it is null.
        /// </summary>
        private ImageSource _GraySource;

        #region Constructor
        public SaturationImage()
        {
            this.DefaultStyleKey = typeof(SaturationImage);
            this.Loaded += new RoutedEventHandler(SaturationImage_Loaded);
        }
        #endregion

        void SaturationImage_Loaded(object sender, RoutedEventArgs e)
        {
            this.BeginLoadImage();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._Image = this.GetTemplateChild("_Image") as Image;
        }

        public ImageSource Source
        {
            get { return (ImageSource)this.GetValue(SourceProperty); }
            set { this.SetValue(SourceProperty, value); }
        }

        private static void OnSourceChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SaturationImage si = o as SaturationImage;

            si._OriginalSource = si.Source;

            si.RegisterEvent();
        }

        private void RegisterEvent()
        {
            if (this._BitmapImage != null)
            {
                // Unhooks the previous bitmap so its download no longer drives this control.
                this._BitmapImage.DownloadCompleted -= new EventHandler(_BitmapImage_ImageOpened);
            }

            this._BitmapImage = _OriginalSource as BitmapImage;
            this._LoadedImage = false;

            this.BeginLoadImage();
        }

        public bool IsValid
        {
            get { return (bool)this.GetValue(IsValidProperty); }
            set { this.SetValue(IsValidProperty, value); }
        }

        private static void OnIsValidChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            SaturationImage si = o as SaturationImage;

            // Before the converted copy exists, the choice is left to the download handler, which
            // reads IsValid when it runs.
            if (si != null && si._Image != null && si._GraySource != null)
            {
                si._Image.Source = si.IsValid ? si._OriginalSource : si._GraySource;
            }
        }

        void _BitmapImage_ImageOpened(object sender, EventArgs e)
        {
            BitmapImage image = sender as BitmapImage;

            if (image != null)
            {
                // Builds the alternate source from the loaded pixels through the
                // ConvertToGrayscale extension on WriteableBitmap.
                this._GraySource = new WriteableBitmap(image).ConvertToGrayscale();

                if (this._Image != null)
                {
                    this._Image.Source = null;

                    if (this.IsValid)
                    {
                        this._Image.Source = this._OriginalSource;
                    }
                    else
                    {
                        this._Image.Source = this._GraySource;
                    }
                }
            }
        }

        /// <summary>
        /// Runs from both Loaded and a Source change, and does its work once for each Source, after
        /// the template and a BitmapImage are both there.
        /// </summary>
        private void BeginLoadImage()
        {
            if (this._Image == null)
            {
                return;
            }

            if (this._BitmapImage == null)
            {
                return;
            }

            if (this._LoadedImage)
            {
                return;
            }

            // Set before hooking, so that repeated Loaded or Source calls for the same bitmap stop
            // at the check above.
            this._LoadedImage = true;

            if (this._BitmapImage != null)
            {
                // Removing before adding keeps a single handler attached even if this bitmap was
                // hooked before.
                this._BitmapImage.DownloadCompleted -= new EventHandler(_BitmapImage_ImageOpened);
                this._BitmapImage.DownloadCompleted += new EventHandler(_BitmapImage_ImageOpened);
            }
            // Setting CreateOptions to None lifts any delayed creation, so the bitmap starts
            // loading with the handler already attached.
            this._BitmapImage.CreateOptions = BitmapCreateOptions.None;
        }
    }
}
