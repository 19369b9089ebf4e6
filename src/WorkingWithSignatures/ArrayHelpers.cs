/*
 * Joins and slices arrays with Buffer.BlockCopy, which copies bytes rather than elements. It
 * accepts only arrays of primitive types, and its offsets and counts are in bytes, so these
 * lengths equal element counts only for one-byte types such as byte.
 */
using System;
using System.Linq;

namespace WorkingWithSignatures
{
    public class ArrayHelpers
    {
        public static T[] ConcatArrays<T>(params T[][] arrays)
        {
            // The total is summed first so one result array is allocated and filled in order.
            var res = new T[arrays.Sum(arr => arr.Length)];
            int offset = 0;
            for (int i = 0; i < arrays.Length; i++)
            {
                var arr = arrays[i];
                System.Buffer.BlockCopy(arr, 0, res, offset, arr.Length);
                offset += arr.Length;
            }
            return res;
        }

        public static T[] ConcatArrays<T>(T[] arr1, T[] arr2)
        {
            var res = new T[arr1.Length + arr2.Length];
            Buffer.BlockCopy(arr1, 0, res, 0, arr1.Length);
            Buffer.BlockCopy(arr2, 0, res, arr1.Length, arr2.Length);
            return res;
        }

        public static T[] SubArray<T>(T[] arr, int start, int length)
        {
            var res = new T[length];
            Buffer.BlockCopy(arr, start, res, 0, length);
            return res;
        }

        public static T[] SubArray<T>(T[] arr, int start)
        {
            // Copies from start to the end; a start equal to the length gives an empty array.
            return SubArray(arr, start, arr.Length - start);
        }
    }
}
