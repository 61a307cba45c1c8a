/*
 * Lets a COM object be released at the end of a using block. The extension wraps any reference in
 * a ComCleanup. Its Dispose releases the object only when it is non-null and a runtime-callable
 * wrapper, so plain managed objects pass through untouched.
 */
using System;
using System.Runtime.InteropServices;

namespace OutlookAddIn.Extensions
{
    public static class ComCleanupExtensions
    {
        /// <summary>
        /// Wraps a COM object for a using block that releases it.
        /// </summary>
        public static ComCleanup<T> WithComCleanup<T>(this T pResource) where T : class
        {
            return new ComCleanup<T>(pResource);
        }
    }

    public sealed class ComCleanup<T> : IDisposable where T : class
    {
        public ComCleanup(T pResource)
        {
            Resource = pResource;
        }

        public T Resource { get; }

        public void Dispose()
        {
            if (Resource != null && Marshal.IsComObject(Resource))
            {
                Marshal.ReleaseComObject(Resource);
            }
        }
    }
}
