using System;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>Static system helpers of the sync engine: array copy, the clock, and text readers.</summary>
    internal static class Bhu
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Copies length items of source from sourceIndex into target at targetIndex (overlap-safe).</summary>
        public static void k(Array source, int sourceIndex, Array target, int targetIndex, int length)
        {
            Array.Copy(source, sourceIndex, target, targetIndex, length);
        }

        /// <summary>The current time in milliseconds since 1970 (UTC).</summary>
        public static long Y()
        {
            return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
        }

        /// <summary>A reader of the stream's text in the given encoding.</summary>
        public static StreamReader IU(Stream stream, Encoding encoding)
        {
            return new StreamReader(stream, encoding);
        }
    }
}
