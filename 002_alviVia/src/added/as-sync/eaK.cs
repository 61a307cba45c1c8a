using System;

namespace alviVia
{
    /// <summary>The engine's error raised while verifying a signature.</summary>
    internal sealed class eaK : ewr
    {
        public eaK(int code, string message) : base(code, message)
        {
        }

        public eaK(Exception inner, int code, string message) : base(inner, code, message)
        {
        }
    }
}
