using System;

namespace alviVia
{
    /// <summary>The engine's error raised while decrypting a message.</summary>
    internal sealed class eai : ewr
    {
        public eai(int code, string message) : base(code, message)
        {
        }

        public eai(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
