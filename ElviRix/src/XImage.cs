/*
 * Wraps an image either given by URL or taken from an existing Texture2D, and turns downloaded
 * bytes into a texture on demand. The URL constructor hands the new object to
 * XImageManager.Manager.GetImage when AutoDownload is set, which starts true; CreateTexture later
 * builds Texture from Datas.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework.Graphics;

namespace ElviRix
{
    [Obsolete("This class has been deprecated, it has been not supported")]
    public class XImage
    {
        static XImage()
        {
            AutoDownload = true; // default
        }

        /// <summary>
        /// Internal switch read by the URL constructor; when false, that constructor only stores
        /// the Url and starts no download.
        /// </summary>
        internal static bool AutoDownload { get; set; }

        public XImage(string ImageUrl)
        {
            if (ImageUrl == null || ImageUrl.Trim() == "")
            {
                throw new NullReferenceException("Image Url can not be null");
            }
            Url = ImageUrl;

            if (AutoDownload)
            {
                var imgManager = Service.XImageManager.Manager;
                imgManager.GetImage(this);
            }
        }

        /// <summary>
        /// Create a Image Object from an exsitting texture
        /// You can not get its Url...
        /// </summary>
        /// <param name="texture"></param>
        public XImage(Texture2D texture)
        {
            if (texture == null)
            {
                throw new NullReferenceException();
            }
            // Images built this way have no Url or Datas, so CreateTexture simply returns this
            // texture.
            Texture = texture;
        }

        /// <summary>
        /// got the Image's Url
        /// </summary>
        public String Url { get; protected set; }

        /// <summary>
        /// the Image in the IsolatedStorage
        /// </summary>
        public String FilePath { get; internal set; }

        public byte[] Datas { get; internal set; }

        /// <summary>
        /// The Texture2D of this Image, 
        /// </summary>
        public Texture2D Texture { get; protected set; }

        public Texture2D CreateTexture(GraphicsDevice device)
        {
            if (device == null)
            {
                throw new NullReferenceException("GraphicsDevice or Image datas can not be null");
            }

            // The texture is decoded once and cached: later calls return the same Texture even
            // with another device, and a null Datas returns the current Texture, which may be
            // null.
            if (Datas != null && Texture == null)
            {
                using (var imgStream = new MemoryStream(Datas))
                {
                    Texture = Texture2D.FromStream(device, imgStream);
                }
                
            }

            return Texture;
        }
    }
}
