/*
 * Event argument classes for a writer's Error, Output and ResolveSchema events, built like the
 * validator's: code inside the assembly fills the internal fields, and handlers read them through
 * read-only properties.
 */
using System;
using nsoftware.async;
using System.ComponentModel;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDI {
    public class CargowriterErrorEventArgs : System.EventArgs {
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
    
    public class CargowriterOutputEventArgs : System.EventArgs {
        internal string Charset = null;
        
        internal byte[] _OutputDataB = null;
        public byte[] OutputDataB {
            get {
                return _OutputDataB;
            }
        }
        /// <summary>
        /// Computed on every read by passing OutputDataB and Charset to BSx.V; nothing is cached,
        /// so each read reflects what those fields hold at that moment.
        /// </summary>
        public string OutputData {
            get {
                return alviVia.BSx.V(OutputDataB, Charset);
            }
        }
    }
    
    public class CargowriterResolveSchemaEventArgs : System.EventArgs {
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
