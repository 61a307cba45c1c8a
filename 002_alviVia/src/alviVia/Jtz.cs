namespace alviVia
{
	/// <summary>
	/// Defines the class of elemnet usage type object.
	/// </summary> 
	internal sealed class Jtz:Jqr {
		private int usageId;
		private int usage;
		private int maxSubsets;
		private int state;
		private int maxOccurs;
		private int maxCount;
		private int minSubsets;
		private string documentation="";
		private string codeId="";
		private string dependsOnElement="";
		private string minDefinitions="";
		private string dependsOnName="";
		private string subElementValue="";
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jtz() {
			this.usageId=0;
			// Minus one marks each numeric property as not set.
			usage=-1;
			maxSubsets=-1;
			state=-1;
			maxOccurs=-1;
			maxCount=-1;
			minSubsets=-1;
		}
		/// <summary>
		/// Sets the usage identifier. The default value for this property is zero.
		/// </summary>
		/// <param name="value">The usage id</param>
		public void S(int value) {
			this.usageId=value;
		}
		/// <summary>
		/// Sets the documentation string for this element.
		/// </summary>
		/// <param name="value">The documentation</param>
		public void i(string value) {
			documentation=value;
		}
		/// <summary>
		/// Sets the usage value for this element. Possible values are 3: usage is unconditionally required, 6: Usage element usage represents absence of the element, or 0. The default value is zero.
		/// </summary>
		/// <param name="value">The usage id</param>
		public void q(int value) {
			usage=value;
		}
		/// <summary>
		/// Sets the maximum number of sub defintion in the array.
		/// </summary>
		/// <param name="value">The number of subsets</param>
		public void L(int value) {
			maxSubsets=value;
		}
		/// <summary>
		/// Sets the state of the usage for this element.
		/// </summary>
		/// <param name="value">1 or 0</param>
		public void B(int value) {
			state=value;
		}
		/// <summary>
		/// Sets the external code ID of the name. Default value is empy string.
		/// </summary>
		/// <param name="value">The code ID</param>
		public void n(string value) {
			codeId=value;
		}
		/// <summary>
		/// Sets the maximum ccurence number of this usage property.
		/// </summary>
		/// <param name="value">The max number</param>
		public void E(int value) {
			maxOccurs=value;
		}
		/// <summary>
		/// Sets the maximum number of subset.
		/// </summary>
		/// <param name="value">The max count</param>
		public void k(int value) {
			maxCount=value;
		}
		/// <summary>
		/// Sets the element id of the UCSD sub set or alike element of a composite structure that this element reference
		/// depends on.
		/// Default value is empty string.
		/// </summary>
		/// <param name="value">The element ID</param>
		public void F(string value) {
			dependsOnElement=value;
		}
		/// <summary>
		/// Sets the minimum number of sub defintions in the array.
		/// </summary>
		/// <param name="value">the min count</param>
		public void xO(string value) {
			minDefinitions=value;
		}

		/// <summary>
		/// Sets the nmae of the sub elemnet of UCSD of alike sub composite structure that this element reference 
		/// is dependent on.
		/// </summary>
		/// <param name="value">The name of the 'dependent-on-element'</param>
		public void xx(string value) {
			dependsOnName=value;
		}
		/// <summary>
		/// Sets the minimum number of sub sets that this element reference is dependent on.
		/// </summary>
		/// <param name="value">The min count</param>
		public void xG(int value) {
			minSubsets=value;
		}
		/// <summary>
		/// Sets the value of sub element of of a UCSD or similly defined sub structure.
		/// </summary>
		/// <param name="value">The value</param>
		public void xS(string value) {
			subElementValue=value;
		}
	}
}
