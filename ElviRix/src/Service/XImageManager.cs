using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace ElviRix.Service
{
    /// <summary>
    /// Fills XImages with the bytes at their Url. A downloaded image is kept in the application's
    /// isolated storage, so later XImages of the same Url are filled from there at once.
    /// </summary>
    public class XImageManager
    {
        const string Folder = "XImages";

        static readonly XImageManager m_Manager = new XImageManager();

        public static XImageManager Manager
        {
            get { return m_Manager; }
        }

        /// <summary>
        /// Fills the image from isolated storage when it is kept there, else downloads it and
        /// fills it when the download completes. A failed download leaves the image empty.
        /// </summary>
        public void GetImage(XImage image)
        {
            string path = Folder + "/" + Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(image.Url)));
            try
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(path))
                    {
                        using (IsolatedStorageFileStream stream = store.OpenFile(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            Fill(image, path, ReadAll(stream));
                        }
                        return;
                    }
                }

                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(image.Url);
                request.BeginGetResponse(ar => Downloaded(ar, request, image, path), null);
            }
            catch (Exception)
            {
            }
        }

        void Downloaded(IAsyncResult ar, HttpWebRequest request, XImage image, string path)
        {
            try
            {
                byte[] datas;
                using (WebResponse response = request.EndGetResponse(ar))
                using (Stream stream = response.GetResponseStream())
                {
                    datas = ReadAll(stream);
                }
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.CreateDirectory(Folder);
                    using (IsolatedStorageFileStream file = store.OpenFile(path, FileMode.Create, FileAccess.Write, FileShare.Read))
                    {
                        file.Write(datas, 0, datas.Length);
                    }
                }
                Fill(image, path, datas);
            }
            catch (Exception)
            {
            }
        }

        static void Fill(XImage image, string path, byte[] datas)
        {
            image.FilePath = path;
            image.Datas = datas;
        }

        static byte[] ReadAll(Stream stream)
        {
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
