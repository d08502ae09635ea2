/*
 * Draws a horizontally scrolling strip of page headers with a bar underneath, and turns taps and
 * horizontal drags into page changes. Pages are added with AddPage. LoadContent then measures each
 * name, sums the strip width and lays out item rectangles, starting at the focused page and
 * wrapping round the list. Touch input records a pressed item and a drag displacement. On release,
 * the control either focuses the tapped item or, after a drag, flips to the next or previous page
 * or springs back. Focus changes through the index setter, a tap or the page methods relay out the
 * strip, raise FoucsItemChanged and start a flip animation whose X offset Draw adds to the
 * headers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Font;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    /// <summary>
    /// Holds one header: its name, its measured text size from LoadContent, its hit and drawing
    /// rectangle from UpdateItemRectangle, and whether it is the focused one.
    /// </summary>
    public class NorroNexPivotItem
    {
        public NorroNexPivotItem(string Name)
        {
            this.Name = Name;
        }

        public string Name { get; set; }

        /// <summary>
        /// Set in LoadContent to the font's measured size of Name times 1.1; for items added later
        /// it stays zero until LoadContent runs again.
        /// </summary>
        public Vector2 ItemSize { get; set; }

        /// <summary>
        /// Placed by UpdateItemRectangle relative to the focused item; used both for hit tests and
        /// as the drawing origin.
        /// </summary>
        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Set only by UpdateItemRectangle, which marks exactly the item at the focus index.
        /// </summary>
        public bool IsFoucs { get; set; }
    }

    /// <summary>
    /// m_FoucsIndex and m_FoucsItem are kept pointing at the same item; each path that moves focus
    /// stores both before the relayout.
    /// </summary>
    public class NorroNexPivot : NorroNexControl
    {
        #region Constants
        /// <summary>
        /// Gap in pixels after every header, counted both in TotalWidth and in the layout.
        /// </summary>
        private const float PivotItemsSeparationWidth = 60.0f;
        /// <summary>
        /// Scale used for measuring and for drawing unfocused headers; focused and pressed headers
        /// draw at 1.2, slightly wider than their measured rectangle.
        /// </summary>
        private const float ScaleSize = 1.1f;
        #endregion

        private SpriteBatch spriteBatch;
        private int m_FoucsIndex;
        private NorroNexPivotItem m_FoucsItem;
        private List<NorroNexPivotItem> m_Items = new List<NorroNexPivotItem>();
        private FormAnimation m_Animation;
        /// <summary>
        /// Sum over items of scaled width plus the 60-pixel gap, e.g. widths 100 and 80 give 300;
        /// divided by the item count, it is the drag distance needed to flip a page.
        /// </summary>
        private float TotalWidth;
        /// <summary>
        /// True from a press inside the control until release, or until the finger leaves the
        /// control or the pressed item.
        /// </summary>
        private bool m_bPressed = false;
        /// <summary>
        /// Index of the item under the press, or -1 when there is none.
        /// </summary>
        private int SelectIndex = -1;
        private Texture2D m_TexturePivotBar;
        /// <summary>
        /// Set by a horizontal drag gesture and cleared on release; while it is set, Draw also
        /// shows the previous page's header.
        /// </summary>
        private bool m_bHorizontalDrag;
        /// <summary>
        /// Accumulated negated drag delta: dragging left makes it positive and shifts the headers
        /// left.
        /// </summary>
        private float HorizontalDisplacement;
        public NorroNexPivot(NorroNexForm form)
            : base(form)
        {
            m_FoucsIndex = 0;
        }

        public List<NorroNexPivotItem> Items
        {
            get { return m_Items; }
        }

        public int FoucsIndex
        {
            get { return m_FoucsIndex; }
            set {
                // Out-of-range values and the current index are ignored, so no event fires for
                // them.
                if (value >= 0 && value < Items.Count && value != m_FoucsIndex)
                {
                    m_FoucsIndex = value;
                    OnFoucsItemChanged();
                }
            }
        }

        public NorroNexPivotItem FoucsItem
        {
            get { return m_FoucsItem; }
        }

        /// <summary>
        /// Pixel offset of the focused header from the control's left edge, used as the start of
        /// the layout.
        /// </summary>
        public float LeftSpace { get; set; }

        public override void Initialize()
        {
            if (Items.Count > 0)
            {
                // An out-of-range index falls back to 0; index 0 also takes the else branch, with
                // the same outcome.
                if (m_FoucsIndex > 0 && m_FoucsIndex < Items.Count)
                    m_FoucsItem = Items[FoucsIndex];
                else
                {
                    m_FoucsIndex = 0;
                    m_FoucsItem = Items[FoucsIndex];
                }
            }
            else
            {
                m_FoucsIndex = 0;
                m_FoucsItem = null;
            }

            // The animation exists only after LoadContent, so an Initialize before it skips this
            // step.
            if(m_Animation != null)
                m_Animation.Initialize();

            base.Initialize();
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            // A font set beforehand is kept; otherwise the form manager's font is used.
            if (Font == null)
                Font = Owner.FormManager.ElviRixFont.Font;
            // Reset first so that a repeated LoadContent does not add onto the old width.
            TotalWidth = 0.0f;
            foreach (NorroNexPivotItem item in Items)
            {
                item.ItemSize = Font.MeasureString(item.Name) * ScaleSize;
                TotalWidth += item.ItemSize.X + PivotItemsSeparationWidth;
            }

            // Created once; a later LoadContent reuses it and only reinitializes it, so it keeps
            // its first size.
            if (m_Animation == null)
                m_Animation = new FormAnimation(AnimationType.Horizontal, AnimationDirection.Left, new Vector2(TotalWidth, Rectangle.Height));
            m_Animation.EnableDecelerate = true;
            m_Animation.Initialize();

            // Needs the ItemSize values from the loop above.
            UpdateItemRectangle();

            // Created once and reused by DrawPivotBar for both bar lines.
            if(m_TexturePivotBar == null)
                m_TexturePivotBar = NorroNexGraphicsHelper.CreatePixelTexture(Owner.FormManager.GraphicsDevice, Color.White);
            base.LoadContent();
        }

        public override void UnloadContent()
        {
            base.UnloadContent();
        }

        public override void Update(GameTime gameTime)
        {
            // Only the animation advances each frame; input arrives through UpdateInput and
            // UpdateGesture, and Draw reads the animation's position.
            m_Animation.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            // Also guards DrawPivotBar, which divides the width by the item count.
            if (Items.Count <= 0)
                return;

            spriteBatch.Begin();
            NorroNexPivotItem SelectItem = null;
            if (SelectIndex >= 0)
                SelectItem = Items[SelectIndex];
            foreach (NorroNexPivotItem item in Items)
            {
                // The focused header is white at 1.2; the others are light gray at 1.1.
                Color Foucs = item.IsFoucs ? Color.White : new Color(210, 210, 210);
                float scaleValue = item.IsFoucs ? 1.2f : ScaleSize;
                // Integer division of the rectangle height: a 45-pixel header gives 4, the lift
                // applied to the focused or pressed header.
                float ItemHeight = item.Rectangle.Height / 10;
                float FoucsItemHeight = item.IsFoucs ? ItemHeight : 0;
                // A pressed header is drawn lifted and at 1.2 like a focused one; in both branches
                // X adds the animation offset only while it runs and subtracts the drag
                // displacement.
                if (m_bPressed && SelectItem == item)
                    spriteBatch.DrawString(Font, item.Name, new Vector2(item.Rectangle.Left + (m_Animation.State == AnimationState.Running ? m_Animation.CurrentPosition.X : 0) - HorizontalDisplacement, item.Rectangle.Top - ItemHeight), Foucs, 0, Vector2.Zero, 1.2f, SpriteEffects.None, 0);
                else
                spriteBatch.DrawString(Font, item.Name, new Vector2(item.Rectangle.Left + (m_Animation.State == AnimationState.Running ? m_Animation.CurrentPosition.X : 0) - HorizontalDisplacement, item.Rectangle.Top - FoucsItemHeight), Foucs, 0, Vector2.Zero, scaleValue, SpriteEffects.None, 0);
            }

            DrawPivotBar(spriteBatch);
            // While a flip runs or a drag is active, the page before the focused one is drawn in
            // gray; when focus is 0 that is the last page.
            if (m_Animation.State == AnimationState.Running || m_bHorizontalDrag)
            {
                NorroNexPivotItem Last = null;
                
                if (FoucsIndex <= 0)
                    Last = Items.Last();
                else
                    Last = Items[FoucsIndex - 1];
                if (FoucsItem != null)
                {
                    // Placed one header width plus the 60-pixel gap left of the focused header,
                    // with the same animation and drag offsets.
                    spriteBatch.DrawString(Font, Last.Name, new Vector2(FoucsItem.Rectangle.Left + m_Animation.CurrentPosition.X - Last.ItemSize.X - PivotItemsSeparationWidth - HorizontalDisplacement, FoucsItem.Rectangle.Top), Color.Gray, 0, Vector2.Zero, ScaleSize, SpriteEffects.None, 0);
                }
            }
            spriteBatch.End();
        }

        private void DrawPivotBar(SpriteBatch spriteBatch)
        {

            // Black at half alpha, 255 / 2 giving 127, for the 10-pixel track along the bottom.
            Color Opacity = Color.Black;
            Opacity.A = Convert.ToByte(Opacity.A / 2);
            NorroNexGraphicsHelper.DrawLine(spriteBatch, m_TexturePivotBar, new Vector2(Rectangle.Left, Rectangle.Bottom - 10), new Vector2(Rectangle.Right, Rectangle.Bottom - 10), Opacity, 10);

            // Both operands are int, so the slot width is truncated: 480 pixels over 7 pages gives
            // 68, not 68.57.
            float middleSeqpoint = Rectangle.Width / Items.Count;
            Color FoucsColor = Color.Orange;
            // Yellow's red is 255, lowered 30 per page: index 2 gives 195. From index 9 it stays
            // at 0.
            int tempR = Color.Yellow.R - 30 * FoucsIndex;
            FoucsColor.R = Convert.ToByte(Math.Max(tempR, 0));
            // While animating, the segment is moved left by the remaining distance,
            // CurrentPosition.X minus EndPosition.X, so it reaches its slot when the animation
            // ends.
            if (m_Animation.State == AnimationState.Running)
            {
                float Positionvalue = m_Animation.CurrentPosition.X - m_Animation.EndPosition.X;
                NorroNexGraphicsHelper.DrawLine(spriteBatch, m_TexturePivotBar, new Vector2(Rectangle.Left + FoucsIndex * middleSeqpoint - Positionvalue, Rectangle.Bottom - 10), new Vector2(Rectangle.Left + (FoucsIndex + 1) * middleSeqpoint - Positionvalue, Rectangle.Bottom - 10), FoucsColor, 6);
            }
            else
            {
                // At rest the 6-pixel segment covers slot FoucsIndex of Items.Count equal slots.
                NorroNexGraphicsHelper.DrawLine(spriteBatch, m_TexturePivotBar, new Vector2(Rectangle.Left + FoucsIndex * middleSeqpoint, Rectangle.Bottom - 10), new Vector2(Rectangle.Left + (FoucsIndex + 1) * middleSeqpoint, Rectangle.Bottom - 10), FoucsColor, 6);
            }
        }

        #region Input Touch
        /// <summary>
        /// Press, move and release form a tap: a press records the item under the finger, a move
        /// cancels it when the finger leaves the control or that item, and a release focuses the
        /// item if it is still the pressed one.
        /// </summary>
        protected internal override void UpdateInput(TouchLocation location)
        {
            if (Enabled && Visible)
            {
                switch (location.State)
                {
                    case TouchLocationState.Pressed:
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                        {
                            // May be -1 when the press lands between headers; m_bPressed is still
                            // set, but the release then changes nothing.
                            SelectIndex = GetSelectItem(location.Position);
                            m_bPressed = true;
                        }
                        break;
                    case TouchLocationState.Released:
                        // A drag is resolved before the tap check, with the average slot,
                        // TotalWidth / Items.Count, as the threshold: with 300 over 2 items, a
                        // drag of 180 flips to the next page and one of 100 springs back.
                        if (m_bHorizontalDrag)
                        {
                            m_bHorizontalDrag = false;
                            if (HorizontalDisplacement < -TotalWidth / Items.Count)
                                PreviousPage();
                            else if (HorizontalDisplacement > TotalWidth / Items.Count)
                                NextPage();
                            else if (HorizontalDisplacement > 0)
                                SetBackOriginalAnimation(true);
                            else if (HorizontalDisplacement < 0)
                                SetBackOriginalAnimation(false);
                            // Reset only after SetBackOriginalAnimation has read it, so the next
                            // drag starts from zero.
                            HorizontalDisplacement = 0;
                        }
                        // Only a release inside the control completes a tap; the tap handler
                        // itself checks that the release hits the pressed item.
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) && m_bPressed)
                        {
                            OnFoucsItemChanged(location.Position);
                            m_bPressed = false;
                            SelectIndex = -1;
                        }
                        break;
                    case TouchLocationState.Moved:
                        if (m_bPressed)
                        {
                            if (!Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                            {
                                m_bPressed = false;
                                SelectIndex = -1;
                            }
                            else if (SelectIndex >= 0)
                            {
                                // Sliding off the pressed header cancels the tap even if the
                                // finger stays inside the control.
                                if(!Items[SelectIndex].Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                                {
                                    m_bPressed = false;
                                    SelectIndex = -1;
                                }
                            }
                        }
                        break;
                }
            }
            base.UpdateInput(location);
        }

        /// <summary>
        /// Tests items in list order and returns the first whose rectangle contains the point, or
        /// -1.
        /// </summary>
        private int GetSelectItem(Vector2 SelectVector)
        {
            NorroNexPivotItem item;

            int Foucs = -1;
            for (int i = 0; i < Items.Count; i++)
            {
                item = Items[i];
                if (item.Rectangle.Contains((int)SelectVector.X, (int)SelectVector.Y))
                {
                    Foucs = i;
                    break;
                }
            }
            return Foucs;
        }

        private void OnFoucsItemChanged(Vector2 ClickVector)
        {
            int Foucs = GetSelectItem(ClickVector);
            // Focus moves only when the release hits a header that is not already focused and is
            // the one that was pressed.
            if (Foucs >= 0 && Foucs != FoucsIndex && Foucs == SelectIndex)
            {
                m_FoucsIndex = Foucs;
                m_FoucsItem = Items[Foucs];
                // The event carries no arguments; handlers read FoucsIndex or FoucsItem.
                if (FoucsItemChanged != null)
                    FoucsItemChanged(this, null);
                // The relayout puts the new focused item first, at LeftSpace, before the flip
                // reads its width.
                UpdateItemRectangle();
                SetFlipPageAnimation(true);
            }
        }

        /// <summary>
        /// Used by the index setter and the page methods, which have already stored the new index.
        /// </summary>
        private void OnFoucsItemChanged()
        {
            m_FoucsItem = Items[FoucsIndex];
            UpdateItemRectangle();
            SetFlipPageAnimation(true);
            if (m_FoucsIndex >= 0 && m_FoucsIndex < Items.Count)
            {
                if (FoucsItemChanged != null)
                    FoucsItemChanged(this, null);
            }
        }

        private void SetFlipPageAnimation(bool bLeftDirection)
        {
            // Every flip animates leftward or rightward by the focused item's width, ending at the
            // strip's left edge. A page chosen before LoadContent has nothing to animate yet.
            if (m_Animation == null)
                return;
            m_Animation.Type = AnimationType.Horizontal;
            
            // Begin and end differ by the focused header's width; Draw adds CurrentPosition.X to
            // each header, and DrawPivotBar subtracts CurrentPosition.X minus EndPosition.X from
            // the bar.
            if (bLeftDirection)
            {
                m_Animation.BeginPosition = new Vector2(Rectangle.Left + FoucsItem.ItemSize.X, 0);
                m_Animation.EndPosition = new Vector2(Rectangle.Left, 0);
                m_Animation.Direction = AnimationDirection.Left;
            }
            else
            {
                m_Animation.BeginPosition = new Vector2(Rectangle.Left - FoucsItem.ItemSize.X, 0);
                m_Animation.EndPosition = new Vector2(Rectangle.Left, 0);
                m_Animation.Direction = AnimationDirection.Right;
            }
            m_Animation.Initialize();
        }

        /// <summary>
        /// Used after a drag too short to flip. Both branches begin at Rectangle.Left plus the
        /// drag's size, since the displacement is positive in the first and negative in the second;
        /// only the direction differs. Draw and DrawPivotBar read only the X of these positions.
        /// </summary>
        private void SetBackOriginalAnimation(bool bLeftDirection)
        {
            if (bLeftDirection)
            {
                m_Animation.BeginPosition = new Vector2(Rectangle.Left + HorizontalDisplacement, Rectangle.Top);
                m_Animation.EndPosition = new Vector2(Rectangle.Left, 0);
                m_Animation.Direction = AnimationDirection.Left;
            }
            else
            {
                m_Animation.BeginPosition = new Vector2(Rectangle.Left - HorizontalDisplacement, Rectangle.Top);
                m_Animation.EndPosition = new Vector2(Rectangle.Left, 0);
                m_Animation.Direction = AnimationDirection.Right;
            }
            m_Animation.Initialize();
        }

        /// <summary>
        /// Lays items out left to right from the focused one, wrapping to the start of the list:
        /// with widths 100, 80 and 120, LeftSpace 15 and focus 1, item 1 sits at 15, item 2 at 155
        /// and item 0 at 335, each plus Rectangle.Left.
        /// </summary>
        private void UpdateItemRectangle()
        {
            int tempIndex = 0;
            float ItemLeft = LeftSpace;
            for (int i = FoucsIndex; i < Items.Count + FoucsIndex; i++)
            {
                if (i >= Items.Count)
                    tempIndex = i - Items.Count;
                else
                    tempIndex = i;
                NorroNexPivotItem item = Items[tempIndex];
                item.Rectangle = new Rectangle(Rectangle.Left + (int)ItemLeft, Rectangle.Top, (int)item.ItemSize.X, (int)item.ItemSize.Y);
                ItemLeft += item.ItemSize.X + PivotItemsSeparationWidth;

                if (i == FoucsIndex)
                    item.IsFoucs = true;
                else
                    item.IsFoucs = false;
            }
        }
        public event EventHandler FoucsItemChanged;
        #endregion

        #region Inout Gesture
        /// <summary>
        /// Each horizontal drag sample subtracts its X delta, so a 20-pixel move left adds 20 to
        /// the displacement.
        /// </summary>
        protected internal override void UpdateGesture(GestureSample gs)
        {
            if (gs.GestureType == GestureType.HorizontalDrag)
            {
                m_bHorizontalDrag = true;
                HorizontalDisplacement -= gs.Delta.X;
            }
            base.UpdateGesture(gs);
        }
        #endregion
        /// <summary>
        /// Names are measured and the strip width summed only in LoadContent, so pages belong here
        /// before it runs.
        /// </summary>
        public void AddPage(string Name)
        {
            NorroNexPivotItem item = new NorroNexPivotItem(Name);
            Items.Add(item);
        }

        /// <summary>
        /// Wraps from the last page to the first; needs at least one item.
        /// </summary>
        public void NextPage()
        {
            m_FoucsIndex++;
            if (FoucsIndex >= Items.Count)
                m_FoucsIndex = 0;
            m_FoucsItem = Items[FoucsIndex];
            UpdateItemRectangle();
            OnFoucsItemChanged();
            SetFlipPageAnimation(true);
        }

        /// <summary>
        /// Wraps from the first page to the last. OnFoucsItemChanged starts a leftward flip and the
        /// final call replaces it with a rightward one, so the call order decides the direction.
        /// </summary>
        public void PreviousPage()
        {
            m_FoucsIndex--;
            if (FoucsIndex < 0)
                m_FoucsIndex = Items.Count - 1;
            m_FoucsItem = Items[FoucsIndex];
            UpdateItemRectangle();
            OnFoucsItemChanged();
            SetFlipPageAnimation(false);
        }
    }
}
