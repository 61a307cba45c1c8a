using System;

namespace alviVia
{
    /// <summary>The async engine's error raised while verifying a signature.</summary>
    internal sealed class JSK : Jqo
    {
        public JSK(int code, string message) : base(code, message)
        {
        }

        public JSK(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
