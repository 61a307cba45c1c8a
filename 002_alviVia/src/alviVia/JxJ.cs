using System;

namespace alviVia
{
	/// <summary>
	/// Defines an object showing detail about a data part that has been parsed from an EDI file.
	/// </summary>
	internal sealed class JxJ:Jqr {
		private char elementSeparator;
		private char decimalMark;
		private int segmentSeparator;
		private int componentCount;
		private int tagValue;
		private int dependsOnValue;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public JxJ() {
			elementSeparator=(char)0;
			this.decimalMark=(char)0;
			segmentSeparator=0;
			componentCount=0;
			tagValue=0;
			dependsOnValue=0;
		}
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="separator">The element separator character</param>
		/// <param name="decimalChar">The decimal character used in element of type 'R'</param>
		/// <param name="segmentValue">The seg separator character</param>
		/// <param name="components">The number of components per element(as less frequently used)</param>
		/// <param name="tag">Char represents association o xADdle TAG value</param>
		/// <param name="dependsOn">Char that represents depends-on attribute value</param>
		public JxJ(char separator,char decimalChar,int segmentValue,int components,int tag,int dependsOn) {
			this.elementSeparator=separator;
			this.decimalMark=decimalChar;
			this.segmentSeparator=segmentValue;
			this.componentCount=components;
			this.tagValue=tag;
			this.dependsOnValue=dependsOn;
		}

		/// <summary>
		/// Gets the element separator character
		/// </summary>
		/// <returns>The character</returns>
		public char E() {
			return elementSeparator;
		}
		/// <summary>
		/// Gets the decimal character used in element of type 'R'
		/// </summary>
		/// <returns>The char</returns>
		public char P() {
			return this.decimalMark;
		}
		/// <summary>
		/// Gets the seg separator character
		/// </summary>
		/// <returns>The character</returns>
		public int j() {
			return segmentSeparator;
		}
		
		/// <summary>
		/// Gets the number of components per element(as less frequently used)
		/// </summary>
		/// <returns>The count</returns>
		public int D() {
			return componentCount;
		}
		/// <summary>
		/// Gets the char represents association o xADdle TAG value
		/// </summary>
		/// <returns>The char</returns>
		public int t() {
			return tagValue;
		}
		/// <summary>
		/// Gets the char that represents depends-on attribute value
		/// </summary>
		/// <returns>The char</returns>
		public int S() {
			return dependsOnValue;
		}
	}
}
