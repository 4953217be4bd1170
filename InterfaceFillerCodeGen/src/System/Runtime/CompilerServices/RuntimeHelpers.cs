using System;

namespace System.Runtime.CompilerServices
{
    // its used to support using X..Y as a type instead of passing two values
    // in collections Collection[a..b]

    internal static class RuntimeHelpers
    {
        /// <summary>
        /// GetOffsetAndLength throws when the range falls outside the array.
        /// </summary>
        public static T[] GetSubArray<T>(T[] array, Range range)
        {
            if (array == null)
            {
                throw new ArgumentNullException(nameof(array));
            }

            (int offset, int length) = range.GetOffsetAndLength(array.Length);

            // For a value type, or an array that is exactly T[], a plain T[] copy is exact.
            if (default(T) != null || typeof(T[]) == array.GetType())
            {
                // We know the type of the array to be exactly T[].

                if (length == 0)
                {
                    return Array.Empty<T>();
                }

                var dest = new T[length];
                Array.Copy(array, offset, dest, 0, length);
                return dest;
            }
            else
            {
                // The array is actually a U[] where U:T.
                var dest = (T[])Array.CreateInstance(array.GetType().GetElementType(), length);
                Array.Copy(array, offset, dest, 0, length);
                return dest;
            }
        }
    }
}
