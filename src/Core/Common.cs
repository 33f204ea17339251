/*
 * Static helpers for byte buffers. They search raw bytes for an ASCII-style marker, cut
 * sub-arrays, decode slices as UTF-8 and split a buffer on the "*T" separator. GetStructElements
 * uses GetIndex and GetSubArray for the split. DecimalDigitsForValues is one static setting shared
 * by the whole process.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO.Ports;
using TORVIMEX.Core.Messages;
using TORVIMEX.Core.Messages.Requests;
using TORVIMEX.Core.Messages.Responses;
using TORVIMEX.Level1;
using TORVIMEX.Core.Exception;
using TORVIMEX.Transport;

namespace TORVIMEX.Core
{
    public static class Common
    {
        private static int MyDecimalDigitsForValues = 2;



        public static int DecimalDigitsForValues 
        {
            get { return MyDecimalDigitsForValues; }
            set { MyDecimalDigitsForValues = value; }
        }

        public static int GetIndex(byte[] target, string search)
        {
            return GetIndex(target, search, 0);
        }

        /// <summary>
        /// Finds the first position at or after start where search occurs, or returns -1. Each byte
        /// is compared with a char by numeric value, so only characters whose code fits in one byte
        /// can match. Example: bytes of "AB*TC" with "*T" returns 2. search must be non-empty,
        /// because search[0] is read for each candidate.
        /// </summary>
        public static int GetIndex(byte[] target, string search, int start)
        {
            int index = -1;

            // The upper bound target.Length - search.Length keeps target[i + j] inside the array
            // for every j in the inner loop.
            for (int i = start; i <= target.Length - search.Length; i++)
            {
                if (target[i] == search[0])
                {
                    bool foundHere = true;

                    for (int j = 1; j < search.Length; j++)
                    {
                        if (target[i + j] != search[j])
                        {
                            foundHere = false;
                            break;
                        }
                    }
                    if (foundHere)
                    {
                        return i;
                    }
                }
            }
            return index;
        }

        /// <summary>
        /// Array.Copy throws when start + length runs past source. A length of 0 gives an empty
        /// array.
        /// </summary>
        public static byte[] GetSubArray(byte[] source, int start, int length)
        {
            byte[] target = new byte[length];
            Array.Copy(source, start, target, 0, length);
            return target;
        }

        /// <summary>
        /// Takes everything from start to the end, so start == source.Length yields an empty array.
        /// </summary>
        public static byte[] GetSubArray(byte[] source, int start)
        {
            return GetSubArray(source, start, source.Length - start);
        }

        public static string GetSubString(byte[] source, int start, int length)
        {
            return Encoding.UTF8.GetString(GetSubArray(source, start, length));
        }

        /// <summary>
        /// Returns the pieces between "*T" separators, with the separators dropped. Trace for
        /// "a*Tb*Tc": a match at 1 adds "a" and sets lastIndex to 3; a match at 4 adds "b" and sets
        /// lastIndex to 6; then -1 ends the loop and "c" is added. With no separator the result is
        /// one element holding the whole buffer. A trailing separator adds an empty last element.
        /// </summary>
        public static List<byte[]> GetStructElements(byte[] source)
        {
            List<byte[]> ret = new List<byte[]>();

            int startIndex = GetIndex(source, "*T");
            int lastIndex = 0;
            while (startIndex >= 0)
            {
                ret.Add(GetSubArray(source, lastIndex, startIndex - lastIndex));
                lastIndex = startIndex + 2;
                startIndex = GetIndex(source, "*T", startIndex + 1);
            }
            ret.Add(Common.GetSubArray(source, lastIndex));

            return ret;
        }

        public static string GetSubString(byte[] source, int start)
        {
            return Encoding.UTF8.GetString(GetSubArray(source, start, source.Length - start));
        }

        internal delegate void VoidDelegate();

    }
}
