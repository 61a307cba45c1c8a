/*
 * Event argument classes for the validator's Error and ResolveSchema events. Their fields are
 * internal, so only code in this assembly, such as the Fire methods, fills them before raising an
 * event. Handlers see read-only properties, and fields left unset stay 0 or null.
 */
using System;
using nsoftware.async;
using System.ComponentModel;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDI {
    public class CargovalidatorErrorEventArgs : System.EventArgs {
        internal string Charset = null;
        
        internal int _ErrorCode = 0;
        public int ErrorCode {
            get {
                return _ErrorCode;
            }
        }
        
        internal string _Description = null;
        public string Description {
            get {
                return _Description;
            }
        }
    }
    
    public class CargovalidatorResolveSchemaEventArgs : System.EventArgs {
        internal string Charset = null;
        
        internal string _MessageIdentifier = null;
        public string MessageIdentifier {
            get {
                return _MessageIdentifier;
            }
        }
        
        internal string _Version = null;
        public string Version {
            get {
                return _Version;
            }
        }
    }
    
}
