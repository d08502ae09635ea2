// Stand-in for the phone's picture library in XNA's Microsoft.Xna.Framework.Media: Picture and
// MediaLibrary.SavePicture, which MonoGame's MediaLibrary lacks. A saved picture is written as a
// JPEG file to this machine's pictures folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Media
{
    public class Picture
    {
        internal Picture(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class MediaLibraryExtensions
    {
        public static Picture SavePicture(this MediaLibrary library, string name, byte[] imageBuffer)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.Create);
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.GetTempPath();
            }
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '-');
            }
            File.WriteAllBytes(Path.Combine(folder, name + ".jpg"), imageBuffer);
            return new Picture(name);
        }
    }
}
