/*
 * Static drawing helpers that build lines and rectangle outlines from a stretched one-pixel
 * texture. DrawRectangle is composed of four DrawLine calls, and both expect a texture such as the
 * one CreatePixelTexture returns.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace ElviRix
{
    public class NorroNexGraphicsHelper
    {
        public static Texture2D CreatePixelTexture(GraphicsDevice device, Color color)
        {
            // A 1x1 texture with a mipmap chain, filled with the single given colour.
            Texture2D texture = new Texture2D(device, 1, 1, true, SurfaceFormat.Color);
            texture.SetData(new Color[] { color });
            return texture;
        }

        public static void DrawLine(SpriteBatch batch, Texture2D blank,
                                            Vector2 point1, Vector2 point2, Color color, int Size)
        {
            // Rotates the pixel by the direction angle and scales it to (length, Size); with a
            // zero origin the strip starts at point1, e.g. (0,0) to (10,0) gives angle 0 and a 10
            // by Size strip extending below the line.
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = (point2 - point1).Length();

            batch.Draw(blank, point1, null, color, angle, Vector2.Zero,
                new Vector2(length, Size), SpriteEffects.None, 0);
        }

        /// <summary>
        /// Draws the four edges one pixel outside rect on every side, so the outline does not cover
        /// the rectangle's own pixels.
        /// </summary>
        public static void DrawRectangle(SpriteBatch batch, Texture2D blank, Rectangle rect, Color color, int Size)
        {
            DrawLine(batch, blank, new Vector2(rect.Left - 1, rect.Top -1), new Vector2(rect.Left-1, rect.Bottom +1), color, Size);
            DrawLine(batch, blank, new Vector2(rect.Left-1, rect.Top-1), new Vector2(rect.Right+1, rect.Top-1), color, Size);
            DrawLine(batch, blank, new Vector2(rect.Right+1, rect.Top-1), new Vector2(rect.Right+1, rect.Bottom + 1), color, Size);
            DrawLine(batch, blank, new Vector2(rect.Left-1, rect.Bottom+1), new Vector2(rect.Right+1, rect.Bottom +1), color, Size);
        }
    }
}
