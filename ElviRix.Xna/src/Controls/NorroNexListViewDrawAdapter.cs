/*
 * Turns a list item into the drawing of one row. The list view gives the adapter its sprite batch
 * and font, then calls DrawListItem with the row's screen top, the item, and whether the row is
 * pressed. The base class only holds these values and passes Rectangle through from its control.
 * DefaultListViewDrawAdapter draws a single line of text, taken from the item's property named by
 * TitleProperty or, failing that, from ToString.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    public abstract class NorroNexListViewDrawAdapter
    {
        public NorroNexListViewDrawAdapter(NorroNexControl Control)
        {
            // A null control fails here, at construction, rather than at the first Rectangle read.
            if (Control == null)
                throw new NullReferenceException();
            this.Control = Control;
        }

        public NorroNexControl Control
        {
            get;
            protected set;
        }

        public virtual SpriteBatch SpriteBatch
        {
            get;
            set;
        }

        public virtual SpriteFont Font
        {
            get;
            set;
        }

        public virtual string TitleProperty
        {
            get;
            set;
        }

        public virtual Rectangle Rectangle
        {
            get { return Control.Rectangle; }
        }

        /// <summary>
        /// Empty by default; the list view calls it between SpriteBatch.Begin and End.
        /// </summary>
        public virtual void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
        }
    }

    public class DefaultListViewDrawAdapter : NorroNexListViewDrawAdapter
    {
        private float TextLeft;

        private float TextTop;

        /// <summary>
        /// Leaves TitleProperty null and TextTop 0, so titles come from ToString.
        /// </summary>
        public DefaultListViewDrawAdapter(NorroNexControl Control)
            : base(Control)
        {
        }

        public DefaultListViewDrawAdapter(NorroNexControl Control, string titleProperty)
            : base(Control)
        {
            // A title property name is required. In Landscape mode text sits at the row top,
            // otherwise 25 px lower.
            if (titleProperty == null || titleProperty.Trim() == "")
                throw new NullReferenceException();
            TextTop = Control.Owner.FormManager.ScreenMode == ScreenMode.Landscape ? 0 : 25;
            TitleProperty = titleProperty;
        }

        public override void DrawListItem(float CurrentItemTop, object item, bool bSelected)
        {
            base.DrawListItem(CurrentItemTop, item, bSelected);

            // A pressed row's text is drawn at 90% size.
            float scale = bSelected ? 0.9f : 1f;
            string title = null;
            try
            {
                // A missing property makes GetProperty return null and the GetValue call throw,
                // and a non-string value gives null; both cases fall back to ToString.
                if (TitleProperty != null && TitleProperty.Trim() != "")
                    title = item.GetType().GetProperty(TitleProperty)
                            .GetValue(item, null) as string;
            }
            catch (Exception)
            {
                title = null;
            }
            if (title == null)
                title = item.ToString();

            if (title != null)
            {
                // The left edge is computed once, centring the first measured title and moving it
                // 10 px left, then reused for every row: width 480 and title width 200 give 130.
                // It is measured again only while the result is not positive.
                if (TextLeft <= 0)
                {
                    Vector2 size = Font.MeasureString(title);
                    TextLeft = (Rectangle.Width - size.X) / 2 - 10;
                }
                SpriteBatch.DrawString(Font,
                    title, new Vector2(TextLeft + Rectangle.Left, CurrentItemTop + TextTop), Color.White,
                    0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }
    }
}
