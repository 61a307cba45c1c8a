namespace alviVia
{
	/// <summary>
	/// Defines the class for an element synatx description used by the segment and element documentation generator 
	/// of this component.
	/// </summary>
	internal sealed class Jtv:Jqr {
		private int dataType;
		private char designator;
		private int usage;
		private int minLength;
		private int maxLength;
		/// <summary>
		/// Minus one marks the available length as not set.
		/// </summary>
		private int availableLength=-1;
		private string alternateId="";
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jtv() {
			usage=0;
			minLength=1;
			maxLength=-1;
			dataType=0;
			// Null character means no designator has been given.
			designator=(char)0; 
		}
		/// <summary>
		/// Gets the type of the element such as aplha or numeric.
		/// </summary>
		/// <returns>The type</returns>
		public int eh() {
			return dataType;
		}
		/// <summary>
		/// Sets the type of the element such as aplha or numeric.
		/// </summary>
		/// <param name="value">The tyoe</param>
		public void n(char value) {
			// The type is stored as the character code of the given letter.
			dataType=value;
		}
		/// <summary>
		/// Gets the designator character given to this element.
		/// </summary>
		/// <returns>The designator</returns>
		public char eZ() {
			return this.designator;
		}
		/// <summary>
		/// Sets the designator character given to this element.
		/// </summary>
		/// <param name="value">The designator</param>
		public void S(char value) {
			this.designator=value;
		}
		/// <summary>
		/// Gets the alternate identifier given to this element.
		/// </summary>
		/// <returns>The alternate identifier</returns>
		public string ls() {
			return this.alternateId;
		}
		/// <summary>
		/// Sets the alternate identifier given to this element.
		/// </summary>
		/// <param name="value">The identifier</param>
		public void g(string value) {
			this.alternateId=value;
		}
		/// <summary>
		/// Gets the usage status of this element (required/optional)
		/// </summary>
		/// <returns>Integer usage constant</returns>
		public int lc() {
			return usage;
		}
		/// <summary>
		/// Sets the usage status of this element (required/optional)
		/// </summary>
		/// <param name="value">Usage status constant</param>
		public void q(int value) {
			usage=value;
		}
		/// <summary>
		/// Gets maximum element length of this element definition
		/// </summary>
		/// <returns>Max length</returns>
		public int lb() {
			return maxLength;
		}
		/// <summary>
		/// Sets the maximum element length of this element definition
		/// </summary>
		/// <param name="value">The max length</param>
		public void a(int value) {
			maxLength=value;
		}
		/// <summary>
		/// Gets the available length of this element definition
		/// </summary>
		/// <returns>avilable length</returns>
		public int lA() {
			return this.availableLength;
		}
		/// <summary>
		/// Sets the available length of this element definition
		/// </summary>
		/// <param name="value">The avilable length</param>
		public void E(int value) {
			availableLength=value;
		}
		/// <summary>
		/// Gets minimum element length of this element definition
		/// </summary>
		/// <returns>Min length</returns>
		public int lW() {
			return minLength;
		}
		/// <summary>
		/// Sets the minimum element length of this element definition
		/// </summary>
		/// <param name="value">The min length</param>
		public void X(int value) {
			minLength=value;
		}
	}
}
