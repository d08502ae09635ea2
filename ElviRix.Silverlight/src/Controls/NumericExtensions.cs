/*
 * Tolerance-based double comparisons, plus a NaN test that reads the raw IEEE 754 bits through an
 * overlapping union.
 */
using System;
using System.Runtime.InteropServices;

namespace ElviRix.Silverlight.Controls
{
    internal static class NumericExtensions
    {
        [StructLayout(LayoutKind.Explicit)]
        private struct NanUnion
        {
            [FieldOffset(0)]
            internal double FloatingValue;
            [FieldOffset(0)]
            internal ulong IntegerValue;
        }

        /// <summary>
        /// The union reinterprets the double's bits; after masking out the sign, an all-ones
        /// exponent with a nonzero mantissa is NaN, while a zero mantissa (infinity) is not.
        /// </summary>
        public static bool IsNaN(this double value)
        {
            NanUnion t = new NanUnion { FloatingValue = value };
            ulong exp = t.IntegerValue & 0xfff0000000000000;
            ulong man = t.IntegerValue & 0x000fffffffffffff;

            return (exp == 0x7ff0000000000000 || exp == 0xfff0000000000000) && (man != 0);
        }

        public static bool IsGreaterThan(double left, double right)
        {
            return left > right && !AreClose(left, right);
        }

        public static bool AreClose(double left, double right)
        {
            if (left == right)
            {
                return true;
            }

            // Tolerance scales with the operands' magnitudes. Example: 1 and 1+1e-15 give a
            // tolerance of 12 × 2.22e-16 ≈ 2.66e-15, which is larger than their difference, so
            // they count as close.
            double num = ((Math.Abs(left) + Math.Abs(right)) + 10.0) * 2.2204460492503131E-16;
            double num2 = left - right;
            return -num < num2 && num > num2;
        }
    }
}
