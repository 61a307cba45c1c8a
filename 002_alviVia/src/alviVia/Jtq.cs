using System;

namespace alviVia
{	
	/// <summary>
	/// Defines the class for SDE Component Element Definition (See 'e2.100' table)
	/// </summary>
	internal sealed class Jtq:Jqr {
		/// <summary>
		/// Returns the numerical ID of the this SDE Component Element Definition (See 'e2.100' table, element 'e2.105').
		/// </summary>
		/// <returns>The numerical ID</returns>
		public int X() {
			return id;
		}
		/// <summary>
		/// Sets the container SDE element reference.
		/// </summary>
		/// <param name="reference">The reference</param>
		public void Y(Jtf reference) {
			container=reference;
		}
		/// <summary>
		/// Sets the numeric ID of this component element.
		/// </summary>
		/// <param name="value">The ID</param>
		public void o(int value) {
			id=value;
		}
		/// <summary>
		/// Sets the numeric ID of another component element definition. When expanding the base element, all the 
		/// property values and overriden values are inherited from the base component that has the numeric id  
		/// specified by this parameter. THis is called base element inheritance or expansion.
		/// </summary>
		/// <param name="value">The ID of the base element to be expanded from</param>
		public void V(int value) {
			baseId=value;
		}
		/// <summary>
		/// Sets whether the code set replaces ('*'): it then starts from all of the container's permitted values, and the
		/// inherited values are left out.
		/// </summary>
		/// <param name="value">True if the code set replaces, false otherwise</param>
		public void F(bool value) {
			this.replace=value;
		}
		/// <summary>
		/// Adds a permitted value to the component element. This parameter is named 'data value set' in the X12 documentation.
		/// </summary>
		/// <param name="value">The value in string</param>
		/// <param name="always">True if the value is always added (a value inside '{ }'), false 
		/// if it is inherited, added only when the code set does not replace.</param>
		public void t(string value,bool always) {
			if(always)
				allowedValues.Add(value);
			else
				inheritedValues.Add(value);
		}
		/// <summary>
		/// Adds a value to be removed from the resolved set (a value after '-').
		/// </summary>
		/// <param name="value">The value, or a range of values, to remove</param>
		public void t(string value) {
			removedValues.Add(value);
		}
		/// <summary>
		/// Adds a test expression that is associated with this definition of a component element 
		/// when the component is part of a composite. 
		/// </summary>
		/// <param name="test">An enclosing object count expression defintion object that has been parsed from SEF and read into an internal object</param>
		public void R(JtY test) {
			tests.Add(test);
		}
		/// <summary>
		/// Returns the resolved set of permitted values of this component element.
		/// </summary>
		/// <returns>A set of string values.
		/// </returns>
		public Joi w() {
			// The resolved set is built once and cached; later changes to the added values or
			// removals are not reflected.
			if(resolved==null) {
				resolved=new Joi();
				// For a replacing code set ('*') the container's permitted values start the
				// result.
				if(replace && container!=null) {
					AddValues(resolved,container.i(),false);
				}
				// Base values are copied without range expansion, since the base component's
				// resolved set is already expanded.
				if(baseId>0 && container!=null) {
					Jtq baseComponent=container.j(baseId);
					if(baseComponent!=null)
						AddValues(resolved,baseComponent.w(),false);
				}
				// Inherited values are merged into the result only when the code set does not
				// replace.
				if(!replace)
					AddValues(resolved,inheritedValues,true);
				
				AddValues(resolved,allowedValues,true);
				// Removal runs last so values from every earlier step can be taken out again.
				this.RemoveValues(resolved,removedValues);
			}
			return resolved;
		}
		/// <summary>
		/// Tests whether this component element definition conatins a test expression as its own property.
		/// </summary>
		/// <param name="name">The referenced element name, such as 'DTM' or '4445'</param>
		/// <param name="subName">The initial subelement name 'revalant' to the referenced element, example 'DTM01' or '442524'</param>
		/// <param name="count">The occurence count to match</param>
		/// <param name="maximum">The occurence count maximum to match</param>
		/// <param name="offset">The offset of the test element to match</param>
		/// <returns>True if the component contains a test expression for the given element, false otherwise</returns>
		public bool M(string name,string subName,int count,int maximum,int offset) {
			// A component with no test expressions never matches.
			if(tests.Count==0)return false; 
			for(int index=0;index<tests.Count;index++) {
				JtY test=(JtY)tests[index];
				//segment
				if(test.b==0) {
					if(test.E.Equals(name) && test.k==count && test.g==maximum && test.p==offset) {
						return true;
					}
				} else {
					if(test.r.Equals(subName)&& test.g==maximum && test.p==offset) {
						return true;
					}										
				}
			}
			return false;
		}

		/// <summary>
		/// Create a combined set by adding value from one set to another set. 
		/// </summary>
		/// <param name="target">The set to which the adding operation should apply to</param>
		/// <param name="source">The set from which the adding operation should applied: each value from this set will be added to the set specified by the first parameter</param>
		/// <param name="expand">True if value ranges are to be expanded while adding, otherweise false</param>
		private void AddValues(Joi target,Joi source,bool expand) {
			if(expand) {
				for(int index=0;index<source.Count;index++) {
					string value=(string)source[index];
					if(Jxi.lA(value))
						Jxi.Y(value,target);
					else
						target.Add(value);
				}
			} else {
				for(int index=0;index<source.Count;index++) {
					string value=(string)source[index];
					target.Add(value);
				}
			}
		}
		/// <summary>
		/// Removes given value set from given set.
		/// </summary>
		/// <param name="target">The set to be altered</param>
		/// <param name="removed">The set of values to be removed from first set</param>
		private void RemoveValues(Joi target,Joi removed) {
			for(int index=0;index<removed.Count;index++) {
				string value=(string)removed[index];
				for(int position=0;position<target.Count;position++) {
					if(value.Equals(target[position])) {
						target.RemoveAt(position);
						// Only the first equal entry is removed per value, so duplicates in the
						// target survive one removal each.
						break;
					}
				}
			}
		}
		/// <summary>
		/// The reference to the SDE element reference in which this element is being referenced.
		/// </summary>
		private Jtf container=null;
		private int id=0;
		private int baseId=0;
		private bool replace=false;		
		private Joi inheritedValues=new Joi();
		private Joi allowedValues=new Joi();
		private Joi removedValues=new Joi();
		private Joi tests=new Joi();
		private Joi resolved=null;
	
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jtq() {
		}
	}
}
