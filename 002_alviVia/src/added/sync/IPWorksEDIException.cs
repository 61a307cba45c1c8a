using System;
using System.Runtime.Serialization;
using System.Security;

namespace nsoftware.IPWorksEDI
{
    /// <summary>
    /// The public exception of the synchronous components: an error code and its description.
    /// Engine errors (alviVia.ewr) are turned into it so callers see only public types.
    /// </summary>
    [Serializable]
    public class IPWorksEDIException : Exception
    {
        private int code;

        public IPWorksEDIException() : base()
        {
        }

        public IPWorksEDIException(string message) : base(message)
        {
        }

        public IPWorksEDIException(string message, Exception inner) : base(message, inner)
        {
        }

        public IPWorksEDIException(int code, string message) : base(message)
        {
            this.code = code;
        }

        public IPWorksEDIException(Exception inner, int code, string message) : base(message, inner)
        {
            this.code = code;
        }

        internal IPWorksEDIException(alviVia.ewr e) : base(e.P(), e)
        {
            this.code = e.E();
            HelpLink = e.F();
        }

        protected IPWorksEDIException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            code = info.GetInt32("Code");
        }

        /// <summary>The error code.</summary>
        public int Code
        {
            get { return code; }
        }

        /// <summary>The error code (the same as Code).</summary>
        public int ErrorCode
        {
            get { return code; }
        }

        /// <summary>The error description (the same as Message).</summary>
        public string Description
        {
            get { return Message; }
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Code", code);
        }

        /// <summary>The text of any exception for a message: an engine or public error's own message, else the exception's.</summary>
        public static string GetMessage(Exception e)
        {
            return alviVia.ewr.n(e);
        }
    }
}
