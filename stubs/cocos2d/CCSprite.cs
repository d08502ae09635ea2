// Stand-in for cocos2d-xna's sprites: CCTexture2D, CCSprite, CCSpriteBatchNode, CCSpriteFrame and
// CCAnimation. Nothing is drawn: a texture is the image's name and size, read from the PNG header
// of the art under the game's content folder, and a sprite shows a rectangle of a texture.
using System;
using System.Collections.Generic;
using System.IO;

namespace cocos2d
{
    public class CCTexture2D
    {
        static readonly Dictionary<string, CCTexture2D> s_pTextures = new Dictionary<string, CCTexture2D>();

        /// <summary>
        /// The folder image names are looked up in, set by CCApplication from the game's content
        /// manager.
        /// </summary>
        internal static string s_pContentRoot = "Content";

        internal CCTexture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        internal int width { get; private set; }

        internal int height { get; private set; }

        /// <summary>
        /// Loads an image once. The name is found as the game writes it, with either separator
        /// and in any case, and ".png" added.
        /// </summary>
        internal static CCTexture2D textureWithFile(string file)
        {
            string key = file.Replace('\\', '/').ToLowerInvariant();
            lock (s_pTextures)
            {
                CCTexture2D texture;
                if (!s_pTextures.TryGetValue(key, out texture))
                {
                    string path = find(key + ".png");
                    byte[] header = new byte[24];
                    using (FileStream stream = File.OpenRead(path))
                    {
                        stream.ReadExactly(header, 0, header.Length);
                    }
                    // The PNG signature and IHDR come first; width and height are big-endian.
                    texture = new CCTexture2D(readInt(header, 16), readInt(header, 20));
                    s_pTextures[key] = texture;
                }
                return texture;
            }
        }

        static string find(string name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, s_pContentRoot);
            foreach (string part in name.Split('/'))
            {
                string found = null;
                if (Directory.Exists(path))
                {
                    foreach (string entry in Directory.EnumerateFileSystemEntries(path))
                    {
                        if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
                        {
                            found = entry;
                            break;
                        }
                    }
                }
                if (found == null)
                {
                    throw new FileNotFoundException("No image " + name + " under " + s_pContentRoot);
                }
                path = found;
            }
            return path;
        }

        static int readInt(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }

    public class CCSpriteFrame
    {
        internal CCTexture2D m_pTexture;
        internal CCRect m_obRect;

        public static CCSpriteFrame frameWithTexture(CCTexture2D texture, CCRect rect)
        {
            CCSpriteFrame frame = new CCSpriteFrame();
            frame.m_pTexture = texture;
            frame.m_obRect = rect;
            return frame;
        }
    }

    public class CCSprite : CCNode
    {
        internal CCSpriteFrame m_pFrame;

        public CCTexture2D Texture
        {
            get { return m_pFrame.m_pTexture; }
        }

        public static CCSprite spriteWithFile(string file)
        {
            CCTexture2D texture = CCTexture2D.textureWithFile(file);
            return spriteWithTexture(texture, new CCRect(0, 0, texture.width, texture.height));
        }

        public static CCSprite spriteWithFile(string file, CCRect rect)
        {
            return spriteWithTexture(CCTexture2D.textureWithFile(file), rect);
        }

        public static CCSprite spriteWithTexture(CCTexture2D texture, CCRect rect)
        {
            CCSprite sprite = new CCSprite();
            sprite.m_pFrame = CCSpriteFrame.frameWithTexture(texture, rect);
            return sprite;
        }
    }

    /// <summary>
    /// A node whose children are sprites of one image; only the image is kept.
    /// </summary>
    public class CCSpriteBatchNode : CCNode
    {
        public CCTexture2D Texture { get; private set; }

        public static CCSpriteBatchNode batchNodeWithFile(string file, int capacity)
        {
            CCSpriteBatchNode batch = new CCSpriteBatchNode();
            batch.Texture = CCTexture2D.textureWithFile(file);
            return batch;
        }
    }

    public class CCAnimation
    {
        internal readonly List<CCSpriteFrame> m_pFrames = new List<CCSpriteFrame>();
        internal float m_fDelay;

        public static CCAnimation animation()
        {
            return new CCAnimation();
        }

        public void addFrame(CCSpriteFrame frame)
        {
            m_pFrames.Add(frame);
        }

        /// <summary>
        /// Seconds each frame shows.
        /// </summary>
        public void setDelay(float delay)
        {
            m_fDelay = delay;
        }
    }
}
