using System;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace ElviRix.Font
{
    /// <summary>
    /// The forms' font: ElviRixFont.xnb, a SpriteFont built from DejaVu Sans (ElviRixFont.spritefont)
    /// that this library carries as a resource. Characters it lacks are drawn as its default
    /// character.
    /// </summary>
    public class ElviRixFont
    {
        private ContentManager m_Content;

        public ElviRixFont(IServiceProvider services)
        {
            m_Content = new FontContentManager(services);
        }

        /// <summary>
        /// Gets the font; null until LoadFont has run.
        /// </summary>
        public SpriteFont Font
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads the font; the game's graphics device must exist.
        /// </summary>
        public void LoadFont()
        {
            Font = m_Content.Load<SpriteFont>("ElviRixFont");
        }

        /// <summary>
        /// Reads assets from this library's resources instead of content files.
        /// </summary>
        private class FontContentManager : ContentManager
        {
            public FontContentManager(IServiceProvider services)
                : base(services)
            {
            }

            protected override Stream OpenStream(string assetName)
            {
                return typeof(ElviRixFont).Assembly.GetManifestResourceStream("ElviRix.Font." + assetName + ".xnb");
            }
        }
    }
}
