/*
 * Adds an offset to a native pointer value through 64-bit arithmetic, throwing OverflowException
 * instead of wrapping when the sum does not fit.
 */
using System;

namespace ElraTor
{
    class Pointers
    {
        internal static IntPtr Add(IntPtr x, Int32 y)
        {
            Int64 z = x.ToInt64();
            // On a 32-bit process, new IntPtr also throws when the sum exceeds the pointer range.
            checked
            {
                z += y;
            }
            return new IntPtr(z);
        }

        private static IntPtr Add(IntPtr X, IntPtr Y)
        {
            long a = X.ToInt64();
            long b = Y.ToInt64();
            checked
            {
                a += b;
            }
            return new IntPtr(a);
        }
    }
}
