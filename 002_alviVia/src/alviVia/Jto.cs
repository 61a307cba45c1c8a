namespace alviVia
{	
	/// <summary>
	/// Defines the clas for an SDE composite structure (see 'e2.100+ tables).
	/// </summary>
	internal sealed class Jto:Jqr {
		private string id="";
		private Joi elementArrays=new Joi();
		private Joi components=new Joi();
		private Joi unsupported=new Joi();
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jto() {}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="compositeId">The ID of a composite structure</param>
		public Jto(string compositeId) {
			id=compositeId;
		}

		/// <summary>
		/// Returns the ID of a composite structure.
		/// </summary>
		/// <returns>The ID</returns>
		public string u() {			
			return id;			
		}
		/// <summary>
		/// Returns the array of arrays reprsenting SDE component element structures that are associated with this composite structure.
		/// </summary>
		/// <returns>An SdeVector</returns>
		public Joi Y() {
			return elementArrays;
		}
		/// <summary>
		/// Returns the array of SdeComponentElement objects that are associated with this composite structure.
		/// </summary>
		/// <returns>An SdeVector</returns>
		public Joi D() {
			return components;
		}
		/// <summary>
		/// Returns the array of strings representing names of unsupported composite attribute names.
		/// </summary>
		/// <returns>An SdeVector</returns>
		public Joi o() {
			return unsupported;
		}
		/// <summary>
		/// Adds an SDE component element structure as member of this composite structure.
		/// </summary>
		/// <param name="component">The component element structure, parsed into internal object</param>
		public void D(Jxx component) {
			components.Add(component);
		}
		/// <summary>
		/// Adds a name of a composite property atrribute that this component elements does not support according to the X12 format.
		/// This property is necessary for enabling backward compatibility with any new names used for element properties in an SEF.
		/// </summary>
		/// <param name="name">The name of the composite property</param>
		public void w(string name) {
			unsupported.Add(name);
		}
	}
}
