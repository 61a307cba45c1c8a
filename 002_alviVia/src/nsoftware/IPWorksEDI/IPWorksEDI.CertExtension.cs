/*
 * Wraps an internal alviVia.egM certificate extension and exposes its criticality, OID and data as
 * read-only properties. Those properties turn alviVia.ewr errors into IPWorksEDIException. The
 * public constructor builds the internal object itself, while the internal constructor adopts an
 * existing one, as CertExtensionList does when reading items.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
//CertExtension
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class CertExtension : ICloneable, IDisposable, alviVia.edg {
    private alviVia.egM obj = null;

    /// <summary>
    /// The array is cloned, so later changes to the caller's array do not reach the extension; null
    /// stays null.
    /// </summary>
    public CertExtension(string oid, byte[] value, bool critical) {
                  obj=new alviVia.egM(oid, value!=null?(byte[])value.Clone():null, critical);
    }

    internal CertExtension(alviVia.egM obj) {
        this.obj = obj;
    }

    internal alviVia.egM Unwrap() { return obj; }

              /// <summary>
            /// Whether the extension is critical.
            /// 
            /// </summary>
            [DefaultValue(false)]
        public bool Critical {
        get {
      try { return obj.E();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The identifier of the extension.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string OID {
        get {
      try { return obj.n();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The extension data.
            /// 
            /// </summary>
                public byte[] ValueB {
        get {
      try { return obj.i();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        public string Value {
        get {
      // Computed on each read by alviVia.BSx.V from the raw bytes and the internal object's Od()
      // value.
      try { return alviVia.BSx.V(obj.i(), obj.Od());
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

    public void Dispose() {
      if (obj != null && obj is IDisposable) {
                        ((IDisposable)obj).Dispose();
                    }
                                    // Afterwards the getters dereference null and throw
                                    // NullReferenceException, which their catch blocks do not
                                    // convert.
                                    obj = null;
    }

    public object Clone() {
      // The cast requires the internal object's Clone to return an alviVia.egM, or
      // InvalidCastException is thrown.
      return new CertExtension((alviVia.egM)obj.Clone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Returns an empty array, never null, when the internal object lacks alviVia.edg.
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetDescriptiveProps();
      }
      else return new String[0];
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Returns false when the internal object does not implement alviVia.edg.
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetShouldSerialize();
      }
      else return false;
    }
}
}
