using System;
using System.ComponentModel;

namespace nsoftware.IPWorksEDI {
//CargoValue
[System.ComponentModel.TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class CargoValue : ICloneable, IDisposable, alviVia.edg {
    /// <summary>
    /// The internal object every property reads from; it is null after Dispose, and every property
    /// then throws NullReferenceException.
    /// </summary>
    private alviVia.Bwv obj = null;

    internal CargoValue(alviVia.Bwv obj) {
        this.obj = obj;
    }

    internal alviVia.Bwv Unwrap() { return obj; }

              /// <summary>
            /// The description.
            /// 
            /// </summary>
            [DefaultValue("0")]
        public string Description {
        get {
      // Errors of type alviVia.ewr from the internal object are rethrown as IPWorksEDIException so
      // callers see only the public exception type.
      try { return obj.a();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The level.
            /// 
            /// </summary>
            [DefaultValue(0)]
        public int Level {
        get {
      // Reads straight through on each access; nothing is cached, so this value tracks the
      // internal object.
      try { return obj.o();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The line.
            /// 
            /// </summary>
            [DefaultValue(0)]
        public int Line {
        get {
      try { return obj.w();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The name.
            /// 
            /// </summary>
            [DefaultValue("0")]
        public string Name {
        get {
      try { return obj.n();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The offset.
            /// 
            /// </summary>
            [DefaultValue(0)]
        public int Offset {
        get {
      try { return obj.S();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The position.
            /// 
            /// </summary>
            [DefaultValue(0)]
        public int Position {
        get {
      try { return obj.B();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

        /// <summary>
            /// The value.
            /// 
            /// </summary>
            [DefaultValue("0")]
        public string Value {
        get {
      try { return obj.Y();
                        			} catch(alviVia.ewr ex) { throw new IPWorksEDIException(ex);}

        }
        
    }

    /// <summary>
    /// Disposes the internal object only when it implements IDisposable, then drops it, so
    /// disposing twice does nothing more.
    /// </summary>
    public void Dispose() {
      if (obj != null && obj is IDisposable) {
                        ((IDisposable)obj).Dispose();
                    }
                                    obj = null;
    }

    public object Clone() {
      // R() supplies the copy, so the clone wraps its own internal object rather than sharing this
      // one.
      return new CargoValue(obj.R());
    }

    /// <summary>
    /// Hidden from IntelliSense; exists so alviVia.edg members can be forwarded to the internal
    /// object.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string[] GetDescriptiveProps() {
      // If the internal object does not implement alviVia.edg, the result is an empty array rather
      // than null.
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetDescriptiveProps();
      }
      else return new String[0];
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public bool GetShouldSerialize() {
      // Falls back to false when the internal object does not implement alviVia.edg.
      if (obj is alviVia.edg) {
        return ((alviVia.edg)obj).GetShouldSerialize();
      }
      else return false;
    }
}
}
