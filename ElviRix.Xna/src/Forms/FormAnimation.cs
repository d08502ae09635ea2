/*
 * Moves a 2D position from a begin point toward an end point once per game update, so a form can
 * slide vertically, horizontally or diagonally across an area. Reset, which both constructors run,
 * sets the type, direction and area size, and it forgets any begin or end points that were set
 * explicitly. Initialize then fills in default points from the area size when either point is
 * missing, puts the position at the begin point and fixes the speed. Update is called every frame
 * and returns true while the position is still moving. When movement stops, the position snaps to
 * the end point, State becomes End and AnimationCompleted is raised; later Update calls do nothing
 * until Initialize or Reset runs again.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ElviRix.Forms
{
    public class FormAnimation
    {
        /// <summary>
        /// Divisor that turns elapsed ticks times speed into a distance. A TimeSpan tick is 100 ns,
        /// so one second is 10,000,000 ticks and the distance covered per second is Speed × 10. The
        /// default Speed of 100 gives 1000 units per second, which is about 16.7 units in a 1/60 s
        /// frame.
        /// </summary>
        private const float SpeedConstant = 1000000.0f;

        private Vector2 m_BeginPosition;
        private Vector2 m_EndPosition;
        /// <summary>
        /// Moved by Update, and set to BeginPosition by Initialize.
        /// </summary>
        private Vector2 m_CurrentPosition = Vector2.Zero;
        /// <summary>
        /// These two flags are set only by the BeginPosition and EndPosition setters and are
        /// cleared by Reset. Initialize replaces both points with defaults if either flag is false.
        /// </summary>
        private bool m_HasSetBeginPosition = false;
        private bool m_HasSetEndPosition = false;
        /// <summary>
        /// Working speed, used only by the Up and Left moves. Initialize copies it from Speed, and
        /// deceleration reduces it frame by frame.
        /// </summary>
        private float m_CurrentSpeed = 0.0f;
        private AnimationState m_State;

        /// <summary>
        /// Uses a default area size of 800 × 480.
        /// </summary>
        public FormAnimation(AnimationType type, AnimationDirection direction)
        {
            this.Reset(type, direction, new Vector2(800, 480));
        }

        public FormAnimation(AnimationType type, AnimationDirection direction, Vector2 size)
        {
            this.Reset(type, direction, size);
        }

        /// <summary>
        /// Setting this keeps the point through Initialize, but only if EndPosition is set as well.
        /// Initialize assigns its defaults through these same setters, so after one Initialize both
        /// flags are true and later Initialize calls keep the computed points until Reset.
        /// </summary>
        public Vector2 BeginPosition
        {
            get
            {
                return this.m_BeginPosition;
            }
            set
            {
                this.m_BeginPosition = value;
                this.m_HasSetBeginPosition = true;
            }
        }

        public Vector2 EndPosition
        {
            get
            {
                return this.m_EndPosition;
            }
            set
            {
                this.m_EndPosition = value;
                this.m_HasSetEndPosition = true;
            }
        }

        /// <summary>
        /// Affects only the Up and Left moves. Reset turns it off.
        /// </summary>
        public bool EnableDecelerate { get; set; }

        /// <summary>
        /// Area size. It gives the default begin and end points and the ratio between the X and Y
        /// steps of diagonal moves.
        /// </summary>
        public Vector2 PositionSize { get; set; }

        public AnimationType Type { get; set; }

        /// <summary>
        /// Tested as bit flags. A diagonal move needs one horizontal flag and one vertical flag.
        /// </summary>
        public AnimationDirection Direction { get; set; }

        public Vector2 CurrentPosition
        {
            get
            {
                return this.m_CurrentPosition;
            }
        }

        /// <summary>
        /// A value of 0 or less is replaced by 100 in Initialize. Down, Right and diagonal moves
        /// read this value directly on every frame.
        /// </summary>
        public float Speed { get; set; }

        /// <summary>
        /// Starting after Reset or Initialize, Running while Update keeps moving, and End once
        /// movement stops or End is called.
        /// </summary>
        public AnimationState State
        {
            get
            {
                return this.m_State;
            }
        }

        public void Initialize()
        {
            // Computes default points only when at least one of the two was not set explicitly.
            if (!this.m_HasSetBeginPosition || !this.m_HasSetEndPosition)
            {
                switch (this.Type)
                {
                    case AnimationType.Vertical:
                        // Up is tested before Down, so Up wins when both flags are set. When
                        // neither flag is set, the points keep their earlier values.
                        if ((this.Direction & AnimationDirection.Up) > 0)
                        {
                            // For an 800 × 480 area this starts at (0, 480) and ends at (1, 1).
                            // Update moves only Y, and the final snap sets X to the end value.
                            this.BeginPosition = new Vector2(0.0f, this.PositionSize.Y);
                            this.EndPosition = new Vector2(1.0f);
                        }
                        else if ((this.Direction & AnimationDirection.Down) > 0)
                        {
                            this.BeginPosition = new Vector2(1.0f);
                            this.EndPosition = new Vector2(0.0f, this.PositionSize.Y);
                        }
                        break;
                    case AnimationType.Horizontal:
                        if ((this.Direction & AnimationDirection.Left) > 0)
                        {
                            this.BeginPosition = new Vector2(this.PositionSize.X, 0.0f);
                            this.EndPosition = new Vector2(1.0f);
                        }
                        else if ((this.Direction & AnimationDirection.Right) > 0)
                        {
                            this.BeginPosition = new Vector2(1.0f);
                            this.EndPosition = new Vector2(this.PositionSize.X, 0.0f);
                        }
                        break;
                    // Each corner combination uses opposite corners of the area as its begin and
                    // end points.
                    case AnimationType.Diagonal:
                        if ((this.Direction & AnimationDirection.Right) > 0 && (this.Direction & AnimationDirection.Up) > 0)
                        {
                            this.BeginPosition = new Vector2(1.0f, this.PositionSize.Y);
                            this.EndPosition = new Vector2(this.PositionSize.X, 0.0f);
                        }
                        else if ((this.Direction & AnimationDirection.Right) > 0 && (this.Direction & AnimationDirection.Down) > 0)
                        {
                            this.BeginPosition = new Vector2(1.0f);
                            this.EndPosition = new Vector2(this.PositionSize.X, this.PositionSize.Y);
                        }
                        else if ((this.Direction & AnimationDirection.Left) > 0 && (this.Direction & AnimationDirection.Up) > 0)
                        {
                            this.BeginPosition = new Vector2(this.PositionSize.X, this.PositionSize.Y);
                            this.EndPosition = new Vector2(1.0f);
                        }
                        else if ((this.Direction & AnimationDirection.Left) > 0 && (this.Direction & AnimationDirection.Down) > 0)
                        {
                            this.BeginPosition = new Vector2(this.PositionSize.X, 1.0f);
                            this.EndPosition = new Vector2(1.0f, this.PositionSize.Y);
                        }
                        break;
                }
            }

            // The position must start at the begin point, because Update compares it against
            // EndPosition on every call.
            this.m_CurrentPosition = this.BeginPosition;

            if (this.Speed <= 0)
            {
                this.Speed = 100.0f;
            }
            // Up and Left moves slow down from this copy, so Speed itself stays unchanged for the
            // next run.
            this.m_CurrentSpeed = this.Speed;

            this.m_State = AnimationState.Starting;
        }

        /// <summary>
        /// Returns true when the position moved during this call. Once State is End, it returns
        /// false at once and does not raise the event again.
        /// </summary>
        public bool Update(GameTime gameTime)
        {
            bool flag = false;
            if (this.State == AnimationState.End)
            {
                return flag;
            }
            // If Type or Direction matches no branch, flag stays false, so the first Update ends
            // the animation and raises the event.
            switch (this.Type)
            {
                case AnimationType.Vertical:

                    if ((this.Direction & AnimationDirection.Up) > 0)
                    {
                        // Moving continues while Y is above the end and the working speed is still
                        // positive.
                        if (this.CurrentPosition.Y > this.EndPosition.Y && this.m_CurrentSpeed > 0)
                        {
                            // Example: a frame of 166,667 ticks at speed 100 gives 166,667 × 100 /
                            // 1,000,000 ≈ 16.7 units.
                            float step = gameTime.ElapsedGameTime.Ticks * this.m_CurrentSpeed / SpeedConstant;
                            this.m_CurrentPosition.Y -= step;

                            // Deceleration starts once Y falls below five steps, measured from 0
                            // rather than from EndPosition. Each such frame cuts the speed by a
                            // fifth, for example 100, then 80, then 64, so the steps shrink
                            // geometrically.
                            if (this.EnableDecelerate && this.CurrentPosition.Y < step * 5)
                            {
                                this.m_CurrentSpeed -= this.m_CurrentSpeed / 5;
                            }
                            flag = true;
                        }
                        else
                        {
                            // The last step can pass the end point. The next call lands here, sets
                            // the position exactly to the end point and reports that the animation
                            // has finished.
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    else if ((this.Direction & AnimationDirection.Down) > 0)
                    {
                        // Down uses Speed directly and has no deceleration.
                        if (this.CurrentPosition.Y < this.EndPosition.Y)
                        {
                            float step = gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                            this.m_CurrentPosition.Y += step;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    break;
                case AnimationType.Horizontal:

                    if ((this.Direction & AnimationDirection.Left) > 0)
                    {
                        // Mirrors the Up case on the X axis, including the check for a positive
                        // working speed and the five-step deceleration rule.
                        if (this.CurrentPosition.X > this.EndPosition.X && this.m_CurrentSpeed > 0)
                        {
                            float step = gameTime.ElapsedGameTime.Ticks * this.m_CurrentSpeed / SpeedConstant;
                            this.m_CurrentPosition.X -= step;

                            if (this.EnableDecelerate && this.CurrentPosition.X < step * 5)
                            {
                                this.m_CurrentSpeed -= this.m_CurrentSpeed / 5;
                            }
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    else if ((this.Direction & AnimationDirection.Right) > 0)
                    {
                        // Right uses Speed directly and has no deceleration.
                        if (this.CurrentPosition.X < this.EndPosition.X)
                        {
                            float step = gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                            this.m_CurrentPosition.X += step;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    break;
                case AnimationType.Diagonal:
                    if ((this.Direction & AnimationDirection.Right) > 0 && (this.Direction & AnimationDirection.Up) > 0)
                    {
                        // The OR keeps moving while either axis is short of its end, so the
                        // animation stops only when both axes have arrived.
                        if (this.CurrentPosition.Y > this.EndPosition.Y || this.CurrentPosition.X < this.EndPosition.X)
                        {
                            float stepY = 0;
                            float stepX = 0;

                            // The longer side of PositionSize gets the full step and the shorter
                            // side gets a proportional step. Example for 800 × 480: X is not less
                            // than Y, so stepX ≈ 16.7 and stepY = 480 × 16.7 / 800 ≈ 10, which
                            // keeps the movement at the area's 5:3 slope.
                            if (this.PositionSize.X < this.PositionSize.Y)
                            {
                                stepY = (float)gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                                stepX = this.PositionSize.X * (float)stepY / this.PositionSize.Y;
                            }
                            else
                            {
                                stepX = (float)gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                                stepY = this.PositionSize.Y * (float)stepX / this.PositionSize.X;
                            }

                            this.m_CurrentPosition.X += stepX;
                            this.m_CurrentPosition.Y -= stepY;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    else if ((this.Direction & AnimationDirection.Right) > 0 && (this.Direction & AnimationDirection.Down) > 0)
                    {
                        // Down-right: X and Y both grow, using the same step split as above.
                        if (this.CurrentPosition.Y < this.EndPosition.Y || this.CurrentPosition.X < this.EndPosition.X)
                        {
                            float stepY = 0;
                            float stepX = 0;

                            if (PositionSize.X < PositionSize.Y)
                            {
                                stepY = gameTime.ElapsedGameTime.Ticks * Speed / SpeedConstant;
                                stepX = this.PositionSize.X * stepY / PositionSize.Y;
                            }
                            else
                            {
                                stepX = gameTime.ElapsedGameTime.Ticks * Speed / SpeedConstant;
                                stepY = this.PositionSize.Y * stepX / PositionSize.X;
                            }

                            this.m_CurrentPosition.X += (float)stepX;
                            this.m_CurrentPosition.Y += (float)stepY;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    else if ((this.Direction & AnimationDirection.Left) > 0 && (this.Direction & AnimationDirection.Up) > 0)
                    {
                        // Up-left: X and Y both shrink.
                        if (this.CurrentPosition.Y > this.EndPosition.Y || this.CurrentPosition.X > this.EndPosition.X)
                        {
                            float stepY = 0;
                            float stepX = 0;
                            if (PositionSize.X < PositionSize.Y)
                            {
                                stepY = gameTime.ElapsedGameTime.Ticks * Speed / SpeedConstant;
                                stepX = this.PositionSize.X * stepY / PositionSize.Y;
                            }
                            else
                            {
                                stepX = gameTime.ElapsedGameTime.Ticks * Speed / SpeedConstant;
                                stepY = this.PositionSize.Y * stepX / PositionSize.X;
                            }

                            this.m_CurrentPosition.X -= stepX;
                            this.m_CurrentPosition.Y -= (float)stepY;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    else if ((this.Direction & AnimationDirection.Left) > 0 && (this.Direction & AnimationDirection.Down) > 0)
                    {
                        // Down-left: X shrinks while Y grows.
                        if (this.CurrentPosition.Y < this.EndPosition.Y || this.CurrentPosition.X > this.EndPosition.X)
                        {
                            float stepY = 0;
                            float stepX = 0;
                            if (this.PositionSize.X < this.PositionSize.Y)
                            {
                                stepY = gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                                stepX = this.PositionSize.X * stepY / this.PositionSize.Y;
                            }
                            else
                            {
                                stepX = gameTime.ElapsedGameTime.Ticks * this.Speed / SpeedConstant;
                                stepY = this.PositionSize.Y * stepX / this.PositionSize.X;
                            }

                            this.m_CurrentPosition.X -= stepX;
                            this.m_CurrentPosition.Y += stepY;
                            flag = true;
                        }
                        else
                        {
                            this.m_CurrentPosition = this.EndPosition;
                            flag = false;
                        }
                    }
                    break;
            }
            // Any moving branch makes the state Running, and anything else makes it End.
            this.m_State = flag ? AnimationState.Running : AnimationState.End;
            // The event fires only once per run, because the next Update returns early when State
            // is End.
            if (!flag && this.AnimationCompleted != null)
            {
                this.AnimationCompleted(this, EventArgs.Empty);
            }
            return flag;
        }

        public event EventHandler AnimationCompleted;

        /// <summary>
        /// Stops the animation without snapping to EndPosition and without raising
        /// AnimationCompleted. After this, Update returns false.
        /// </summary>
        public void End()
        {
            this.m_State = AnimationState.End;
        }

        /// <summary>
        /// Leaves Speed, the stored begin and end points and CurrentPosition unchanged. Initialize
        /// must run afterwards to recompute the default points and to restart the position and the
        /// working speed.
        /// </summary>
        public void Reset(AnimationType type, AnimationDirection direction, Vector2 size)
        {
            this.Type = type;
            this.Direction = direction;
            this.PositionSize = size;
            this.EnableDecelerate = false;

            this.m_State = AnimationState.Starting;
            this.m_HasSetBeginPosition = false;
            this.m_HasSetEndPosition = false;
        }
    }
}
