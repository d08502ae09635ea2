/*
 * Models inertial scrolling as velocity that decays exponentially, v(t) = v0·0.2^t, with speed
 * capped at 4000 and motion treated as stopped at 80. GetStopTime solves for the time at which
 * speed falls to the parking speed. GetStopPoint integrates velocity over that time to get the
 * total displacement. GetEasingFunction builds an ease-in curve for an animation of that length.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Linq;

namespace ElviRix.Silverlight.Controls
{
    internal static class MotionParameters
    {
        public static double MaximumSpeed
        {
            get
            {
                return 4000;
            }
        }

        public static double ParkingSpeed
        {
            get
            {
                return 80;
            }
        }

        public static double Friction
        {
            get
            {
                return 0.2;
            }
        }
    }
    internal static class PhysicsConstants
    {
        /// <summary>
        /// 获取惯性滚动的停止时间
        /// </summary>
        internal static double GetStopTime(Point initialVelocity)
        {
            // Speed is the vector length, capped at 4000, so a velocity of (3000, 4000) has speed
            // 5000 and is treated as 4000.
            var v = Math.Min(Math.Sqrt(initialVelocity.X * initialVelocity.X + initialVelocity.Y * initialVelocity.Y), MotionParameters.MaximumSpeed);
            // At or below 80, including zero velocity, there is no glide, so the stop time is 0.
            if (MotionParameters.ParkingSpeed >= v)
                return 0;
            // The code solves 80 = v·0.2^t for t; at v = 4000 this gives ln(0.02)/ln(0.2) ≈
            // -3.912/-1.609 ≈ 2.43.
            return Math.Log(MotionParameters.ParkingSpeed / v) / Math.Log(MotionParameters.Friction);
        }

        /// <summary>
        /// 获取惯性滚动的停止点
        /// </summary>
        internal static Point GetStopPoint(Point initialVelocity)
        {
            var v = Math.Sqrt(initialVelocity.X * initialVelocity.X + initialVelocity.Y * initialVelocity.Y);
            Point v1 = initialVelocity;
            // Scaling both components by the same factor caps the speed while keeping the
            // direction.
            if (v > MotionParameters.MaximumSpeed && v > 0)
            {
                v1.X *= MotionParameters.MaximumSpeed / v;
                v1.Y *= MotionParameters.MaximumSpeed / v;
            }
            // m is the integral of 0.2^t from 0 to the stop time; since 0.2^T equals 80/v, at v =
            // 4000 m = (0.02 - 1)/ln 0.2 ≈ 0.609, so the displacement is about 2436 along the
            // motion, and at or below parking speed m = 0 and the point is (0,0).
            var m = (Math.Pow(MotionParameters.Friction, GetStopTime(v1)) - 1) / Math.Log(MotionParameters.Friction);
            return new Point(v1.X * m, v1.Y * m);
        }

        internal static IEasingFunction GetEasingFunction(double stopTime)
        {
            // The exponent is negative because ln 0.2 < 0; for a stop time of 2.43 it is about
            // -3.91.
            return new ExponentialEase
            {
                Exponent = stopTime * Math.Log(MotionParameters.Friction),
                EasingMode = EasingMode.EaseIn
            };
        }
    }
}
