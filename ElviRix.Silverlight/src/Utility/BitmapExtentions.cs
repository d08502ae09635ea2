/*
 * Produces a grayscale copy of a bitmap: it copies the source's pixels as Bgra32 integers,
 * replaces each pixel's color channels with its weighted luminance, and writes the result into a
 * new bitmap of the same size. The source bitmap is only read.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace ElviRix.Silverlight.Utility
{
    public static class BitmapExtentions
    {
        public static WriteableBitmap ConvertToGrayscale(this WriteableBitmap original)
        {
            WriteableBitmap bitmap = new WriteableBitmap(original.PixelWidth, original.PixelHeight, 96, 96, PixelFormats.Bgra32, null);
            int[] p = new int[original.PixelWidth * original.PixelHeight];
            new FormatConvertedBitmap(original, PixelFormats.Bgra32, null, 0).CopyPixels(p, original.PixelWidth * 4, 0);

            //Loop the Pixels
            for (int y = 0; y < original.PixelHeight; y++)
            {
                for (int x = 0; x < original.PixelWidth; x++)
                {
                    int pixel = p[y * original.PixelWidth + x];
                    // In a Bgra32 integer blue is the lowest byte, so red sits in bits 16 to 23
                    // and green in bits 8 to 15.
                    byte r = (byte)((pixel >> 16) & 0xff);
                    byte g = (byte)((pixel >> 8) & 0xff);
                    byte b = (byte)((pixel) & 0xff);

                    // The weights sum to 1, so the result stays within 0 to 255; r=200, g=100,
                    // b=50 gives 59.8+58.7+5.7 = 124.2, truncated to 124.
                    byte temp = (byte)(r * .299 + g * .587 + b * .114);

                    byte[] bb = new byte[4];
                    // Alpha is forced to 255, so any transparency in the source is lost;
                    // BitConverter reads the bytes in the machine's order, which on little-endian
                    // platforms puts bb[0] in the lowest byte as blue.
                    bb[3] = 255;
                    bb[2] = temp;
                    bb[1] = temp;
                    bb[0] = temp;
            
                    var newPixel = BitConverter.ToInt32(bb, 0);

                    p[y * original.PixelWidth + x] = newPixel;
                }
            }

            // The stride is width × 4 bytes, matching the copy above.
            bitmap.WritePixels(new Int32Rect(0, 0, original.PixelWidth, original.PixelHeight), p, original.PixelWidth * 4, 0);
            return bitmap;
        }
    }
}
