/*
 * Exposes an internal JeL as an EDIElement whose properties each forward to one JeL member, with
 * Jqo failures rethrown as IPWorksEDIException. ComponentIndex and RepeatIndex are the only
 * writable properties, and their setters pass the value straight to obj. All other properties are
 * read-only.
 */
using System;
using System.ComponentModel;
using alviVia;

namespace nsoftware.@async.IPWorksEDI {

	[TypeConverterAttribute(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class EDIElement: ICloneable, IDisposable, JoB {
		
		/// <summary>
		/// Supplied by the internal constructor and changed only by Dispose, which sets it to null.
		/// Getters do not check for null, so use after Dispose throws NullReferenceException, which
		/// is not converted.
		/// </summary>
		private JeL obj = null;

		
		[DefaultValue(0)]
		public int ComponentCount {
			
			get {
				try {
					return obj.L();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(1)]
		public int ComponentIndex {
			
			get {
				try {
					return obj.gR();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
			// The value goes to obj unchanged, so any range check happens there. A rejection
			// raised as Jqo arrives as IPWorksEDIException.
			set {
				try {
					obj.S(value);
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String ComponentName {
			
			get {
				try {
					return obj.gJ();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String ComponentSchemaDesc {
			
			get {
				try {
					return obj.ge();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String ComponentSchemaName {
			
			get {
				try {
					return obj.gm();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String ComponentType {
			
			get {
				try {
					return obj.gq();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String ComponentValue {
			
			get {
				try {
					return obj.gC();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String DataType {
			
			get {
				try {
					return obj.gb();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String Name {
			
			get {
				try {
					return obj.k();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(1)]
		public int RepeatCount {
			
			get {
				try {
					return obj.u();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue(1)]
		public int RepeatIndex {
			
			get {
				try {
					return obj.F();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
			// Forwarded unchanged to obj, like the ComponentIndex setter.
			set {
				try {
					obj.t(value);
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String SchemaDesc {
			
			get {
				try {
					return obj.gy();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String SchemaName {
			
			get {
				try {
					return obj.go();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		
		[DefaultValue("")]
		public String Value {
			
			get {
				try {
					return obj.i();
				}
				catch(Jqo ex) {
					throw new IPWorksEDIException(ex);
				}
			}
			
		}
		

		/// <summary>
		/// Returns the held JeL itself, not a copy.
		/// </summary>
		internal JeL Unwrap() {
			return obj;
		}
		

		internal EDIElement(JeL obj) {
			this.obj = obj;
		}
		
		/// <summary>
		/// Disposes obj only when it implements IDisposable and then clears it, so repeated calls
		/// do nothing further.
		/// </summary>
		public void Dispose() {
           if (obj != null && obj is IDisposable) 
           {
               ((IDisposable)(object)obj).Dispose();
           }
           obj = null;
		}
		
		public object Clone() {
			// The clone wraps the object returned by JeL's Clone; whether any state is shared
			// depends on that method.
			return new EDIElement((JeL)obj.Clone());
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
        public string[] GetDescriptiveProps()
        {
           // Defers to obj when it implements JoB, returning an empty array here, or false in
           // GetShouldSerialize, otherwise.
           if (obj is JoB)
 			  return ((JoB)(object)obj).GetDescriptiveProps();
		   return new string[0];
         }

 		[EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
           if (obj is JoB)
 			  return ((JoB)(object)obj).GetShouldSerialize();
 		   return false;
        }
	}
}
