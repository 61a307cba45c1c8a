/*
 * Defines the library's base exception, which carries a DBUtilityErrorType alongside the usual
 * message and inner exception. Constructors that take no explicit type use GeneralError. The type
 * survives serialization because GetObjectData writes it under "_errorType" and the protected
 * constructor reads it back.
 */
namespace DBUtility.Exception
{
    /// <summary>
    /// This is the base exception class for all DBUtility exceptions.
    /// </summary>
    [System.Serializable]
    public class DBUtilityException : System.Exception
    {
        public DBUtilityException()
        {
            this.ErrorType = DBUtilityErrorType.GeneralError;
        }

        public DBUtilityException(string pMessage) : base(pMessage)
        {
            this.ErrorType = DBUtilityErrorType.GeneralError;
        }

        public DBUtilityException(string pMessage, System.Exception pException) : base(pMessage, pException)
        {
            this.ErrorType = DBUtilityErrorType.GeneralError;
        }

        public DBUtilityException(DBUtilityErrorType pErrorType, string pMessage) : base(pMessage)
        {
            this.ErrorType = pErrorType;
        }

        public DBUtilityException(DBUtilityErrorType pErrorType, string pMessage, System.Exception pException) : base(pMessage, pException)
        {
            this.ErrorType = pErrorType;
        }

        /// <summary>
        /// On deserialization the type starts as GeneralError and is replaced by the stored
        /// "_errorType" value, which GetObjectData must have written under the same key.
        /// </summary>
        protected DBUtilityException(System.Runtime.Serialization.SerializationInfo pInfo, System.Runtime.Serialization.StreamingContext pContext) : base(pInfo, pContext)
        {
            this.ErrorType = DBUtilityErrorType.GeneralError;
            if (pInfo != null)
            {
                this.ErrorType = (DBUtilityErrorType)pInfo.GetValue("_errorType", typeof(DBUtilityErrorType));
            }
        }

        public DBUtilityErrorType ErrorType { get; private set; }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo pInfo, System.Runtime.Serialization.StreamingContext pContext)
        {
            base.GetObjectData(pInfo, pContext);
            // Stored after the base fields under the key the deserializing constructor reads, so
            // renaming either side breaks round-tripping.
            pInfo.AddValue("_errorType", this.ErrorType, this.ErrorType.GetType());
        }
        
    }
}
