using System;

namespace alviVia
{
    /// <summary>The async engine's error raised while decrypting a message.</summary>
    internal sealed class JSi : Jqo
    {
        public JSi(int code, string message) : base(code, message)
        {
        }

        public JSi(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
