/*
 * Small geometry helpers for angles, distances and turning XNA vectors into Silverlight points.
 */
using System;
using System.Windows;
using Microsoft.Xna.Framework;
using Point = System.Windows.Point;

namespace ElviRix.Silverlight.Utility
{
    internal static class MathHelpers
    {
        /// <summary>
        /// Atan2 gives a value in (-π, π]; negative values are shifted by 2π and then converted to
        /// degrees in [0, 360). Example: (0, -1) gives -π/2, then 3π/2, then 270.
        /// </summary>
        public static Double GetAngle(Double deltaX, Double deltaY)
        {
            Double angle = Math.Atan2(deltaY, deltaX);
            if (angle < 0.0)
            {
                angle = 2.0 * Math.PI + angle;
            }
            return (angle * 360.0 / (2.0 * Math.PI));
        }

        public static double GetDistance(Point p0, Point p1)
        {
            double deltaX = p0.X - p1.X;
            double deltaY = p0.Y - p1.Y;
            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        public static Point ToPoint(this Vector2 v)
        {
            return new Point(v.X, v.Y);
        }
    }
}
