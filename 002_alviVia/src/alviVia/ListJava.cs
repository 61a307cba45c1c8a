/*
 * Helpers for removing a range from any IList, filling arrays, and fetching the last element of a
 * list.
 */
using System.Collections;
using System.Collections.Generic;

namespace alviVia {
internal static class ListExtensions {
 public static void RemoveRange<T>(this System.Collections.Generic.IList<T> list, int index, int count) {
  if (list is System.Collections.Generic.List<T>) {
   (list as System.Collections.Generic.List<T>) .RemoveRange(index, count);
  }
  else {
   // Walks from the highest index down, so earlier indices stay valid after each removal. Indices
   // past the end are skipped: index 2 with count 3 on a four-item list removes items 3 and 2.
   for (int i = index + count - 1; i >= index && i < list.Count; i--) {
    list.RemoveAt (i) ;
   }
  }
 }
}
internal sealed class ArrayUtil {
 public static void Fill<T>(T[] array, T value) {
  for (int i = 0; i < array.Length; i ++) {
   array[i] = value;
  }
 }
 /// <summary>
 /// end is exclusive.
 /// </summary>
 internal static void FillRange<T>(T[] array, int start, int end, T value) {
  for (int i = start; i < end; i ++) {
   array[i] = value;
  }
 }
 public static object LastElement(Bha list) {
  // An empty list gives null, which cannot be told apart from a stored null.
  if (list.Count > 0) {
   return list[list.Count - 1];
  }
  else return null;
 }
}
}
