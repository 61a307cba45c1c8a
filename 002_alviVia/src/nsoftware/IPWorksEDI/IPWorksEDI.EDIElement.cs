using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
//EDIElement
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class EDIElement : ICloneable, IDisposable, alviVia.edg {
    /// <summary>
    /// The wrapped element; read-write properties pass straight to it, so changes are visible to
    /// anyone else holding it.
    /// </summary>
    private alviVia.Bdh obj = null;

    internal EDIElement(alviVia.Bdh obj) {
        this.obj = obj;
    }

    internal alviVia.Bdh Unwrap() { return obj; }

              /// <summary>
            /// The number of components that compose this element.
            /// 
            /// </summary>
            [DefaultValue(0)]
        public int ComponentCount {
        get {
      // alviVia.ewr errors from the internal object become IPWorksEDIException for every property
      // here.
      try { return obj.BV();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The index of the component element currently being processed.
            /// 
            /// </summary>
            [DefaultValue(1)]
        public int ComponentIndex {
        get {
      // The component properties below read the component at this index, so they change when the
      // index is set.
      try { return obj.Bd();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        set {
      // The setter passes the value on unchecked here; any range check happens in aM or leaves its
      // exception as it is.
      try { obj.aM(value);
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}
        }
    }

        /// <summary>
            /// The name of the component.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string ComponentName {
        get {
      try { return obj.BP();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The description of the component as extracted from _ComponentSchemaName.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string ComponentSchemaDesc {
        get {
      try { return obj.Bs();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The schema name of the component (includes the beginning ":").
            /// 
            /// </summary>
            [DefaultValue("")]
        public string ComponentSchemaName {
        get {
      try { return obj.BI();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The type of the component element.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string ComponentType {
        get {
      try { return obj.BK();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The value of the component element.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string ComponentValue {
        get {
      try { return obj.Bt();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The data type of the element value.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string DataType {
        get {
      try { return obj.Bc();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The name of the element.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string Name {
        get {
      try { return obj.B();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The repeat count of the element.
            /// 
            /// </summary>
            [DefaultValue(1)]
        public int RepeatCount {
        get {
      try { return obj.BA();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The index of the current instance of the element.
            /// 
            /// </summary>
            [DefaultValue(1)]
        public int RepeatIndex {
        get {
      // Setting this changes which repeat of the element the other properties report.
      try { return obj.Bl();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        set {
      // Errors from an index out of range surface as IPWorksEDIException only if E throws
      // alviVia.ewr.
      try { obj.E(value);
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}
        }
    }

        /// <summary>
            /// The description of the element as extracted from _SchemaName.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string SchemaDesc {
        get {
      try { return obj.Be();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The schema name of the element (includes the beginning ":").
            /// 
            /// </summary>
            [DefaultValue("")]
        public string SchemaName {
        get {
      try { return obj.BW();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The value of the element.
            /// 
            /// </summary>
            [DefaultValue("")]
        public string Value {
        get {
      try { return obj.q();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

    /// <summary>
    /// Disposes and clears the internal element; any property used afterwards throws
    /// NullReferenceException.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable) {
                        ((IDisposable)obj).Dispose();
                    }
                                    obj = null;
    }

    public object Clone() {
      // The clone wraps a copy of the element, so moving its indexes does not affect this
      // instance.
      return new EDIElement((alviVia.Bdh)obj.Clone());
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // Forwards to the internal element when it implements alviVia.edg, otherwise returns an
      // empty array.
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetDescriptiveProps();
      }
      else return new String[0];
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetShouldSerialize();
      }
      else return false;
    }

}//EDIElement
}
