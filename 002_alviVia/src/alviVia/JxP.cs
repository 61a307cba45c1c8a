namespace alviVia
{
	/// <summary>
	/// Defines an SDE composite reference object in a segment structure. 
	/// </summary>
	internal sealed class JxP:Jxt {
		private int maxOccurs;
		private Joi members=new Joi();
		/// <summary>
		/// Constructor.
		/// </summary>
		public JxP() {					
			// A composite reference occurs once unless told otherwise, and is typed as kind 1.
			maxOccurs=1;
			n(1);
		}

		/// <summary>
		/// Retusn the maximum number of occurences of this composite reference in the container segment.
		/// </summary>
		/// <returns>The max occurence</returns>
		public int k() {			
			return maxOccurs;
		}
		/// <summary>
		/// Sets the maximum number of occurences of this composite reference in the container segment.
		/// </summary>
		/// <param name="value">The max occurence</param>
		public void E(int value) {
			maxOccurs=value;
		}
		/// <summary>
		/// Returns the SDE element or composite references that are contained inside this composite reference.
		/// </summary>
		/// <returns>A set of JxN object of JxP objects</returns>
		public Joi P() {
			return members;
		}
		/// <summary>
		/// Adjust the SDE component element objects defintion to account for the segment containing this composite
		/// is conditionally opening.
		/// </summary>
		public void H() {
			// Adjusts only when there are at least two members and the first is a component
			// element definition.
			if(members.Count>1) {
				object first=members[0];
				if(first is Jxd) {
					((Jxd)first).B(true);	
					// The first member's name is copied only when this reference has no name of
					// its own.
					if(j().Length==0) {
						S(((Jxd)first).j());
					}
				}
			}
		}
	}
}
