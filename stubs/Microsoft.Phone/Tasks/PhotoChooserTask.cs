// Stand-in for the phone platform's Microsoft.Phone.Tasks.PhotoChooserTask and PhotoResult: where the
// phone shows its picture library, this asks on the console for the path of an image file and reads
// it from standard input; the game waits meanwhile, as the phone suspends it under its library. As on
// the phone, Completed comes when the game runs again, in its next update, on its thread: it hands on
// the file's bytes, or no photo when the user gives none or no such file.
using System;
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public class PhotoResult : EventArgs
    {
        public PhotoResult(Stream chosenPhoto)
        {
            ChosenPhoto = chosenPhoto;
        }

        /// <summary>The chosen picture, or null when the user backed out.</summary>
        public Stream ChosenPhoto { get; private set; }
    }

    public class PhotoChooserTask
    {
        public bool ShowCamera { get; set; }

        public int PixelWidth { get; set; }

        public int PixelHeight { get; set; }

        public event EventHandler<PhotoResult> Completed;

        public void Show()
        {
            Console.WriteLine("[Photo chooser] type the path of a picture (" + PixelWidth + "x" + PixelHeight
                + (ShowCamera ? ", camera offered" : "") + "), or an empty line to go back:");
            Stream photo = null;
            string path = Console.ReadLine();
            if (!String.IsNullOrEmpty(path) && File.Exists(path))
            {
                photo = new MemoryStream(File.ReadAllBytes(path));
            }
            Resume.InNextUpdate(() => OnCompleted(photo));
        }

        void OnCompleted(Stream photo)
        {
            if (Completed != null)
            {
                Completed(this, new PhotoResult(photo));
            }
        }
    }
}
