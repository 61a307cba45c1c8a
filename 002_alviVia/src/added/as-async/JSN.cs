using System;

namespace alviVia
{
    /// <summary>The async engine's error raised while decompressing a message.</summary>
    internal sealed class JSN : Jqo
    {
        public JSN(int code, string message) : base(code, message)
        {
        }

        public JSN(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
