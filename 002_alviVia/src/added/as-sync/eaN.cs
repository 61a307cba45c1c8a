using System;

namespace alviVia
{
    /// <summary>The engine's error raised while decompressing a message.</summary>
    internal sealed class eaN : ewr
    {
        public eaN(int code, string message) : base(code, message)
        {
        }

        public eaN(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
