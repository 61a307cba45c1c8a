using System;

namespace alviVia
{
    /// <summary>
    /// The sync engine's error: a numeric code with its message, optionally wrapping the exception
    /// that caused it.
    /// </summary>
    public class ewr : Exception
    {
        private readonly int code;

        public ewr(int code, string message) : base(message)
        {
            this.code = code;
        }

        public ewr(Exception inner, int code, string message) : base(message, inner)
        {
            this.code = code;
        }

        public ewr(string message) : this(-1, message)
        {
        }

        /// <summary>Wraps another exception, keeping its code and message when it is an engine error.</summary>
        public ewr(Exception inner) : base(n(inner), inner)
        {
            this.code = i(inner);
        }

        /// <summary>Wraps another exception under a new message, keeping its code when it is an engine error.</summary>
        public ewr(Exception inner, string message) : base(message, inner)
        {
            this.code = i(inner);
        }

        /// <summary>The error code.</summary>
        public int E()
        {
            return code;
        }

        /// <summary>The error message.</summary>
        public string P()
        {
            return Message;
        }

        /// <summary>The help link the public exception carries over.</summary>
        public string F()
        {
            return HelpLink;
        }

        /// <summary>The code of any exception: an engine error's own code, else -1.</summary>
        public static int i(Exception e)
        {
            ewr engineError = e as ewr;
            return engineError != null ? engineError.code : -1;
        }

        /// <summary>The message of any exception ("" for none).</summary>
        public static string n(Exception e)
        {
            return e == null ? "" : e.Message;
        }

        /// <summary>The message of e; with full set, the messages of its inner exceptions follow, joined by ": ".</summary>
        public static string M(Exception e, bool full)
        {
            string text = n(e);
            if (full)
                for (Exception inner = e == null ? null : e.InnerException; inner != null; inner = inner.InnerException)
                    text += ": " + inner.Message;
            return text;
        }
    }
}
