using System.Collections;

namespace alviVia
{
    /// <summary>Static collection helpers of the sync engine: the top of a list used as a stack, and filling an array range.</summary>
    internal static class BSw
    {
        /// <summary>The last item of the list (the top of a stack kept in it).</summary>
        public static object fx(IList list)
        {
            return list[list.Count - 1];
        }

        /// <summary>Sets the items of array from index from up to (not including) to to value.</summary>
        public static void S<T>(T[] array, int from, int to, T value)
        {
            for (int i = from; i < to; i++) array[i] = value;
        }
    }
}
