namespace alviVia
{
	/// <summary>
	/// Defines the structure for SDE environment definition. SEF file contains a section that defines various settings to be applied.
	/// </summary>
	internal sealed class Jta:Jqr {
		private int nameReserved;
		private int dependenciesReserved;
		private string id="0";
		private string description="";
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jta() {
			// An environment built without arguments has ID "0" and zero reserved values.
			id="0";
			this.nameReserved=0;
			this.dependenciesReserved=0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="environmentId">The environment ID defined</param>
		/// <param name="text">The description for this environment definition [DP Env]</param>
		/// <param name="nameValue">The reserved for future use parameter. This is the value of '[xx]' after the 'name [xx]' part for defining a macro in column A.</param>
		/// <param name="dependenciesValue">This reserved for future use parameter. This is the value of '[xx]' after the 'Dependencies [xx]' in column E.</param>
		public Jta(string environmentId,string text,int nameValue,int dependenciesValue) {
			id=environmentId;
			description=text;
			this.nameReserved=nameValue;
			this.dependenciesReserved=dependenciesValue;
		}
		/// <summary>
		/// Gets the environment ID for this environment definition.
		/// </summary>
		/// <returns>The ID</returns>
		public string t() {
			return id;
		}
		/// <summary>
		/// Gets the description for this environment definition
		/// </summary>
		/// <returns>The desription</returns>
		public string w() {
			return description;
		}
		/// <summary>
		/// Returns the reserved value given after the name part of the definition.
		/// </summary>
		public int H() {
			return nameReserved;
		}
		/// <summary>
		/// Returns the reserved value given after the dependencies part of the definition.
		/// </summary>
		public int o() {
			return dependenciesReserved;
		}
	}
}
