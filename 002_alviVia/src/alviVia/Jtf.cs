namespace alviVia
{
	/// <summary>
	/// Defines class for EDI element reference in a segment. 
	/// </summary>
	internal sealed class Jtf:Jqr {
		private string id;
		private Joi values=new Joi();
		private Joi expandedValues=null;
		private Joi components=new Joi();
		
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="elementId">The ID of the element</param>
		public Jtf(string elementId) {			
			id=elementId;		
		}

		/// <summary>
		/// Gets the ID assigned to the element reference.
		/// </summary>
		/// <returns>The ID</returns>
		public string R() {			
			return id;			
		}
		/// <summary>
		/// Adds a permitted value to the set of permitted values defined for this element reference. 
		/// (See e2.500, e2.510 and e2.520).
		/// </summary>
		/// <param name="value">The value</param>
		public void E(string value) {
			values.Add(value);
			// Adding a value discards the cached expanded list, so the next read rebuilds it with
			// the new value.
			expandedValues=null;
		}
		/// <summary>
		/// Gets the set of permitted values defined for this element reference.
		/// </summary>
		/// <returns>Set of strings</returns>
		public Joi i() {
			if(expandedValues==null) {
				expandedValues=new Joi();
				for(int index=0;index<values.Count;index++) {
					string value=(string)values[index];
					// Values recognised as ranges are expanded into their members; others are
					// added as they are.
					if(Jxi.lA(value)) {
						Jxi.Y(value,expandedValues);
					} else {
						expandedValues.Add(value);
					}
				}
			}
			return expandedValues;
		}
		/// <summary>
		/// Adds an SDE component element override definition
		/// </summary>
		/// <param name="component">Reference to the SdeComponetEleemnt object containing an overriding definition of a component element of a composite</param>
		public void P(Jtq component) {
			if(component!=null) {
				// The component is linked back to this reference before it is stored, so it can
				// resolve values from it later.
				component.Y(this);
				components.Add(component);
			}
		}
		/// <summary>
		/// Returns the set of SDE component element defintions defined for this element reference.
		/// </summary>
		/// <returns>A set of component element definitions</returns>
		public Joi S() {
			return components;
		}
		/// <summary>
		/// Returns a reference to an SDE component element with the given ID.
		/// </summary>
		/// <param name="componentId">The ID</param>
		/// <returns>The reference to the SDE component element definition if one with the given ID is defined, null otherwise</returns>
		public Jtq j(int componentId) {
			for(int index=0;index<components.Count;index++) {
				Jtq component=(Jtq)components[index];
				// Returns the first component with the ID; later duplicates are never found.
				if(component.X()==componentId)return component;
			}
			return null;
		}
	}
}
