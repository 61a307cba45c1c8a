/*
 * Exception type for the writer, following the usual .NET pattern of default, message,
 * message-plus-inner and serialization constructors, all forwarding to IPWorksEDIException.
 */
using System;
using nsoftware.async;
using nsoftware.IPWorksEDI;
using alviVia;


namespace nsoftware.IPWorksEDI {
    /* *
     * This exception is thrown whenever a method of the .NET class returns error information.
     */
    [System.Serializable]
    public class IPWorksEDICargowriterException : IPWorksEDIException {
        public IPWorksEDICargowriterException() : base () 
        {
        }
        public IPWorksEDICargowriterException( String msg) : base (msg)
        {
        }
        public IPWorksEDICargowriterException(String msg, System.Exception e) : base (msg, e)
        {
        }
        

        /// <summary>
        /// Used when the exception is deserialized; GetObjectData adds nothing of its own, so no
        /// extra state is written or read.
        /// </summary>
        protected IPWorksEDICargowriterException (System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base (info, context)
        {
        }
        [System.Security.SecurityCritical]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
   	
        /// <summary>
        /// Internal, so only this assembly can wrap an engine ewr exception in this type.
        /// </summary>
        internal IPWorksEDICargowriterException(alviVia.ewr e) : base(e){
        }
    }
    
}
