/*
 * Shows a vertically scrolling list of items, one fixed-height row each, and reports which row was
 * tapped. Touch input in UpdateInput and UpdateGesture changes the scroll offset BeginHeight and
 * the pressed-row state. Update moves that offset on after a flick and recomputes the scroll bar,
 * and Draw paints the visible rows through the DrawAdapter and then the bar. Initialize must run
 * before Update, because Update uses the animation it creates, and LoadContent must run before
 * Draw, because it makes the sprite batch the adapter shares. A release on the row that was
 * pressed sets SelectIndex and SelectItem and raises Click.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using ElviRix.Forms;

namespace ElviRix.Controls
{
    /// <summary>
    /// Generic over the item type; rows are painted by a NorroNexListViewDrawAdapter, which
    /// receives each item as object.
    /// </summary>
    public class NorroNexListView<T> : NorroNexControl
    {
        /// <summary>
        /// Starting speed of m_Animation; SetFilkAnimation replaces it with a speed of its own.
        /// </summary>
        private const float ReboundSpeed = 30;

        private const float ReboundItemCount = 2;

        private SpriteBatch spriteBatch;

        private SpriteFont MainFont;

        /// <summary>
        /// Color of the Text drawn when the list has no items.
        /// </summary>
        private Color GrayColor = new Color(210, 210, 210);

        private Color ScrollColor;

        /// <summary>
        /// White texture from CreatePixelTexture, stretched to draw the row separators and the
        /// scroll bar.
        /// </summary>
        private Texture2D MaskTexure;

        /// <summary>
        /// Scroll offset in pixels: how far the top of the first row lies above Rectangle.Top. At
        /// rest it stays within 0 to Items.Count * ItemHeight - Rectangle.Height. A drag may push
        /// it up to two rows past either end, until the release snaps it back.
        /// </summary>
        private float BeginHeight;

        /// <summary>
        /// Vertical animation whose current position supplies AnimationValue; created once, in
        /// Initialize.
        /// </summary>
        private FormAnimation m_Animation;

        /// <summary>
        /// Scroll velocity in pixels per second, taken from a flick's Delta.Y and decayed in
        /// Update; 0 means no coasting.
        /// </summary>
        private float filkmovespeed;

        /// <summary>
        /// Extra vertical shift added to every row position; reset to 0 at the start of each
        /// Update.
        /// </summary>
        private float AnimationValue;

        /// <summary>
        /// ScrollHeight and ScrollBeginHeight are the scroll bar thumb's length and its offset from
        /// Rectangle.Top, in pixels, both recomputed by UpdateScrollBar.
        /// </summary>
        private float ScrollHeight;

        private float ScrollBeginHeight;

        /// <summary>
        /// Set by SetFilkAnimation and cleared by Update once coasting runs; while it is set,
        /// AnimationValue follows the animation.
        /// </summary>
        private bool m_EnableFilk;

        /// <summary>
        /// True from the first vertical drag until the next release, when the overscroll is undone.
        /// </summary>
        private bool m_bVerticalDrag;

        /// <summary>
        /// m_bPressed and PressSelectIndex track the row under the current touch, with -1 meaning
        /// none; a row is drawn pressed only while both agree.
        /// </summary>
        private bool m_bPressed;

        private int PressSelectIndex = -1;

        /// <summary>
        /// Backing list returned by Items, so callers can change it directly as well as through
        /// AddItem.
        /// </summary>
        private List<T> m_Items = new List<T>();

        public NorroNexListView(ElviRix.Forms.NorroNexForm form)
            : base(form)
        {
            // Row height follows the screen mode: 61 pixels in Landscape mode, 101 otherwise.
            if (form.FormManager.ScreenMode == ScreenMode.Landscape)
            {
                ItemHeight = 61;
            }
            else
            {
                ItemHeight = 101;
            }
            ScrollColor = Color.Gray;
            // -1 means no row has been clicked yet.
            SelectIndex = -1;
        }

        /// <summary>
        /// Items
        /// </summary>
        public List<T> Items
        {
            get { return m_Items; }
        }

        /// <summary>
        /// Item Height
        /// </summary>
        protected float ItemHeight
        {
            get;
            set;
        }

        /// <summary>
        /// AddItem
        /// </summary>
        public void AddItem(T item)
        {
            // Null items are dropped here; Items exposes the list itself, so adding through it
            // skips this check.
            if (item == null)
                return;
            m_Items.Add(item);
        }

        /// <summary>
        /// True when there are more rows than fit in the control. It is set each Update by
        /// UpdateScrollBar and also gates dragging and the rebound on release.
        /// </summary>
        public bool IsShowScrollBar
        {
            get;
            protected set;
        }

        /// <summary>
        /// Paints one row. If it is still null at LoadContent, a DefaultListViewDrawAdapter reading
        /// a Title property is used.
        /// </summary>
        public NorroNexListViewDrawAdapter DrawAdapter
        {
            get;
            set;
        }

        public override void Initialize()
        {
            // The null check keeps an existing animation, and its state, when Initialize runs
            // again.
            if (m_Animation == null)
            {
                m_Animation = new FormAnimation(AnimationType.Vertical, AnimationDirection.Up, Vector2.Zero);
                m_Animation.Speed = ReboundSpeed;
                m_Animation.EnableDecelerate = true;
            }
        }

        public override void LoadContent()
        {
            spriteBatch = new SpriteBatch(Owner.FormManager.GraphicsDevice);
            MainFont = Owner.FormManager.ElviRixFont.Font;
            MaskTexure = NorroNexGraphicsHelper.CreatePixelTexture(
                Owner.FormManager.GraphicsDevice, Color.White);

            // An adapter assigned before LoadContent is kept. Either way it gets this control's
            // sprite batch and font, so its DrawListItem calls land inside Draw's Begin/End pair.
            if (DrawAdapter == null)
            {
                DrawAdapter = new DefaultListViewDrawAdapter(this, "Title");
            }
            DrawAdapter.SpriteBatch = spriteBatch;
            DrawAdapter.Font = MainFont;
        }

        public override void UnloadContent()
        {
        }

        public override void Update(GameTime gameTime)
        {
            // Coasting runs only on frames where m_Animation.Update returns false.
            if (m_Animation.Update(gameTime) == false)
            {
                if (filkmovespeed != 0)
                {
                    // The offset moves by velocity times frame time, and the velocity keeps 75%
                    // each frame, so the whole glide comes to about velocity * dt * 4. A flick
                    // with Delta.Y -2000 at 1/30 s frames moves 66.7 px, then 50, about 267 px in
                    // all; once the velocity is within 0.1 of zero it is zeroed.
                    BeginHeight -= filkmovespeed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                    filkmovespeed = filkmovespeed * 0.75f;
                    if (filkmovespeed <= 0.1 && filkmovespeed >= -0.1)
                    {
                        filkmovespeed = 0;
                    }
                    // Coasting is clamped to the rest range with no overscroll. The upper clamp
                    // applies only when the rows are taller than the control, and -(Height -
                    // ItemHeight * Count) is that range's maximum.
                    if (BeginHeight < 0)
                    {
                        BeginHeight = 0;
                    }
                    else if (ItemHeight * Items.Count > Rectangle.Height
                        && BeginHeight >= Items.Count * ItemHeight - Rectangle.Height)
                    {
                        BeginHeight = -(Rectangle.Height - ItemHeight * Items.Count);
                    }
                    m_EnableFilk = false;
                }
            }
            // AnimationValue is nonzero only while the animation has not ended; during a drag with
            // a Down animation it is the negative of the distance still to go.
            AnimationValue = 0;
            if (m_Animation.State != AnimationState.End)
            {
                if (m_EnableFilk == true)
                {
                    AnimationValue = m_Animation.CurrentPosition.Y;
                }
                else if (m_bVerticalDrag == true)
                {
                    if (m_Animation.Direction == AnimationDirection.Up)
                    {
                        AnimationValue = m_Animation.CurrentPosition.Y;
                    }
                    else
                        AnimationValue = -(m_Animation.EndPosition.Y - m_Animation.CurrentPosition.Y);
                }
            }
            UpdateScrollBar();
        }

        public override void Draw(GameTime gameTime)
        {
            // The scroll bar is drawn after the rows, so it lies over them.
            spriteBatch.Begin();

            DrawItems();

            DrawScrollBar();

            spriteBatch.End();
        }

        /// <summary>
        /// Draw items
        /// </summary>
        private void DrawItems()
        {
            // iHeight is a row's top within the whole content, and currenty is its screen y.
            float iHeight = 0;
            float currenty = 0;
            // With no rows, only the control's Text is drawn, in GrayColor, at a fixed position
            // for each screen mode.
            if (Items.Count <= 0)
            {
                Vector2 pos;
                if (Owner.FormManager.ScreenMode == ScreenMode.Landscape)
                    pos = new Vector2(340, Rectangle.Top + 10);
                else
                    pos = new Vector2(180, Rectangle.Top + 20);
                spriteBatch.DrawString(MainFont, Text, pos, GrayColor);
                return;
            }
            int iIndex = 0;
            // The forms fill their lists from the requests' completions, on other threads: a copy
            // is drawn, so a list changed meanwhile does not end the frame.
            foreach (T item in Items.ToArray())
            {
                currenty = iHeight + Rectangle.Top - BeginHeight + AnimationValue;
                // A row is drawn only when its top lies inside the control. With ItemHeight 101,
                // BeginHeight 150, AnimationValue 0 and Height 400, rows 0 and 1 (tops 0 and 101)
                // are skipped, and rows 2 to 5 are drawn at Top+52 to Top+355. Row 6 is not drawn,
                // since 606 - 150 = 456 > 400.
                if (iHeight >= BeginHeight - AnimationValue - 1
                    && iHeight + (-BeginHeight) + AnimationValue <= Rectangle.Height)
                {
                    // Each drawn row gets a 1-pixel black separator at its top.
                    NorroNexGraphicsHelper.DrawLine(spriteBatch, MaskTexure,
                        new Vector2(Rectangle.Left, currenty), new Vector2(Rectangle.Right, currenty), Color.Black, 1);

                    if (DrawAdapter != null)
                    {
                        DrawAdapter.DrawListItem(currenty, item, iIndex == PressSelectIndex && m_bPressed);
                    }
                }
                iHeight += ItemHeight;
                iIndex++;

            }
            // A closing separator goes below the last row, at whatever position the scroll gives
            // it.
            currenty = iHeight + Rectangle.Top - BeginHeight + AnimationValue;
            NorroNexGraphicsHelper.DrawLine(spriteBatch, MaskTexure,
                new Vector2(Rectangle.Left, currenty), new Vector2(Rectangle.Right, currenty), Color.Black, 1);
        }

        /// <summary>
        /// Undoes a drag's overscroll by snapping BeginHeight into 0 to Count * ItemHeight -
        /// Height, then ends the drag. Its caller runs it only while IsShowScrollBar is true, so
        /// that upper bound is positive.
        /// </summary>
        private void SetReboundAnimation()
        {
            if (m_bVerticalDrag == true)
            {
                if (BeginHeight < 0)
                {
                    BeginHeight = 0;
                }
                else if (BeginHeight > Items.Count * ItemHeight - Rectangle.Height)
                {
                    BeginHeight = -(Rectangle.Height - ItemHeight * Items.Count);
                }
                m_bVerticalDrag = false;
            }
        }

        private void SetFilkAnimation(GestureSample gs)
        {
            // Speed is |Delta.Y| / 100 but at least 8, and distance is |Delta.Y| / 5; Delta.Y
            // -1500, for example, gives speed 15 and distance 300.
            float speed = (float)Math.Abs(gs.Delta.Y / 100);
            float distance = (float)Math.Abs(gs.Delta.Y / 5);
            if (speed < 8)
            {
                speed = 8;
            }

            // Positive Delta.Y runs the animation Down from 0 to the distance; otherwise it runs
            // Up from the distance back to 0. Each branch first caps the distance against the
            // offset with a two-row margin, and past that cap uses the plain offset or the
            // remaining range.
            if (gs.Delta.Y > 0)
            {
                m_Animation.Direction = AnimationDirection.Down;
                if (distance > BeginHeight + ItemHeight * 2)
                {
                    distance = Math.Abs(BeginHeight);
                }
                m_Animation.BeginPosition = new Vector2(0, 0);
                m_Animation.EndPosition = new Vector2(0, distance);
            }
            else
            {
                m_Animation.Direction = AnimationDirection.Up;
                if (distance > (Items.Count * ItemHeight - BeginHeight
                    - Rectangle.Height + ItemHeight * 2))
                {
                    distance = Math.Abs(Items.Count * ItemHeight - BeginHeight - Rectangle.Height);
                }
                if (distance > BeginHeight + ItemHeight * 2)
                {
                    distance = Math.Abs(BeginHeight);
                }
                m_Animation.BeginPosition = new Vector2(0, distance);
                m_Animation.EndPosition = new Vector2(0);
            }
            m_EnableFilk = true;
            m_Animation.Speed = speed;
            // Restarts the animation with the new positions and speed.
            m_Animation.Initialize();
        }
        #region Scroll Bar
        private void DrawScrollBar()
        {
            if (IsShowScrollBar == false)
                return;
            // A 5-pixel line, 5 px inside the right edge, running from ScrollBeginHeight + 1 to
            // ScrollBeginHeight + ScrollHeight below the top.
            NorroNexGraphicsHelper.DrawLine(spriteBatch, MaskTexure,
                new Vector2(Rectangle.Right - 5, Rectangle.Top + ScrollBeginHeight + 1),
                new Vector2(Rectangle.Right - 5, Rectangle.Top + ScrollHeight + ScrollBeginHeight),
                ScrollColor,
                5);
        }

        /// <summary>
        /// The thumb's share of the control matches the control's share of the content, and its
        /// offset scales the same way. Height 600 with 12 rows of 101 px gives 1212 px of content
        /// and a thumb of 360000 / 1212 ≈ 297 px. At BeginHeight 300 the offset is about 148.5, and
        /// at the end offset 612 the thumb ends exactly at 600.
        /// </summary>
        private void UpdateScrollBar()
        {
            float iVisibleCount = Rectangle.Height / ItemHeight;
            IsShowScrollBar = Items.Count > iVisibleCount;
            // With no rows the divisor is 0 and float division gives infinity, but IsShowScrollBar
            // is then false, so DrawScrollBar never uses it.
            ScrollHeight = Rectangle.Height * Rectangle.Height / (Items.Count * ItemHeight);
            ScrollBeginHeight = BeginHeight * ScrollHeight / Rectangle.Height;
            // During overscroll the thumb is pinned to the top or bottom of its track.
            if (BeginHeight < 0)
            {
                ScrollBeginHeight = 0;
            }
            else if (BeginHeight > Items.Count * ItemHeight - Rectangle.Height)
            {
                ScrollBeginHeight = Rectangle.Height - ScrollHeight;
            }
        }
        #endregion Scroll Bar

        public void ScrollToTop()
        {
            // Sets the offset at once, without animation; the next frame draws the new position.
            BeginHeight = 0;
        }

        public void ScrollToEnd()
        {
            // The end offset puts the last row at the bottom edge: 12 rows of 101 px in 600 px
            // give 612. A list that fits stays at 0.
            if (m_Items.Count * ItemHeight > Rectangle.Height)
            {
                BeginHeight = m_Items.Count * ItemHeight - Rectangle.Height;
            }
            else
            {
                BeginHeight = 0;
            }
        }

        #region Input Process
        protected internal override void UpdateGesture(GestureSample gs)
        {
            // When all rows fit, gestures are ignored, and the base handler is not called either.
            if (Items.Count <= Rectangle.Height / ItemHeight)
                return;
            switch (gs.GestureType)
            {
                case GestureType.VerticalDrag:
                    {
                        if (IsShowScrollBar)
                            ProcessVerticalDrag(gs);
                    }
                    break;
                case GestureType.Flick:
                    {
                        // The flick's Delta.Y becomes the coasting velocity that Update applies;
                        // its sign matches dragging, so a downward flick scrolls toward the top.
                        filkmovespeed = gs.Delta.Y / 1;
                    }
                    break;
            }
            base.UpdateGesture(gs);
        }

        private void ProcessVerticalDrag(GestureSample gs)
        {
            m_bVerticalDrag = true;
            // The offset follows the finger and may run up to two rows past either end. With
            // ItemHeight 101 the limits are -202 and Count * 101 - Height + 202, set by these two
            // clamps.
            BeginHeight -= gs.Delta.Y;
            if (BeginHeight <= -(ItemHeight * 2))
            {
                BeginHeight = -(ItemHeight * 2);
            }
            else if (BeginHeight >= Items.Count * ItemHeight - Rectangle.Height + ItemHeight * 2)
            {
                BeginHeight = -(Rectangle.Height - ItemHeight * (Items.Count + 2));
            }
            // Any drag cancels the press, and with PressSelectIndex at -1 the release cannot
            // produce a click.
            m_bPressed = false;
            PressSelectIndex = -1;
        }

        protected internal override void UpdateInput(TouchLocation location)
        {
            int index;
            switch (location.State)
            {
                case TouchLocationState.Pressed:
                    {
                        // A new touch stops any coasting.
                        filkmovespeed = 0;
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) == true)
                        {
                            // The row index comes from the touch's y in content coordinates: Top
                            // 100, touch y 350, BeginHeight 150 and ItemHeight 101 give (350 - 100
                            // + 150) / 101 = 3.96, which is row 3.
                            index = (int)((location.Position.Y - Rectangle.Top + BeginHeight) / ItemHeight);
                            if (index < Items.Count)
                            {
                                PressSelectIndex = index;
                                m_bPressed = true;
                            }
                        }
                    }
                    break;
                case TouchLocationState.Released:
                    {
                       
                        if (Rectangle.Contains((int)location.Position.X, (int)location.Position.Y) == true)
                        {
                            // Items[index] throws ArgumentOutOfRangeException if the list has lost
                            // rows since the press; that release then gives no click.
                            try
                            {
                                    index = (int)((location.Position.Y - Rectangle.Top + BeginHeight) / ItemHeight);
                                    // A click needs the release to land on the same row as the
                                    // press.
                                    if (index >= 0 && index == PressSelectIndex)
                                    {
                                        SelectIndex = index;
                                        SelectItem = Items[index];
                                        OnClick();
                                    }
                            }
                            catch (ArgumentOutOfRangeException)
                            {
                                // do nothing
                            }
                        }
                        // The rebound runs on every release, inside the control or not, and the
                        // press state is cleared afterward.
                        if (IsShowScrollBar)
                            SetReboundAnimation();
                        m_bPressed = false;
                        PressSelectIndex = -1;
                    }
                    break;
                case TouchLocationState.Moved:
                    {
                        // Leaving the control cancels the press, so coming back in and releasing
                        // does not click.
                        if (!Rectangle.Contains((int)location.Position.X, (int)location.Position.Y))
                        {
                            m_bPressed = false;
                            PressSelectIndex = -1;
                        }
                    }
                    break;
            }
            base.UpdateInput(location);
        }
        #endregion Input Process

        public int SelectIndex { get; set; }

        public T SelectItem { get; set; }

        /// <summary>
        /// Raised with this list as sender and null event args; the clicked row is read from
        /// SelectIndex and SelectItem.
        /// </summary>
        public event EventHandler Click;

        private void OnClick()
        {
            if (Click != null)
            {
                Click(this, null);
            }
        }
    }
}
