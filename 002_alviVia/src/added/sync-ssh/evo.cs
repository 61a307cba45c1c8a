namespace alviVia {
	/// <summary>
	/// One entry of the SCP channel's upload queue (SyncScpChannel; twin of the async JCf): a file (its stream b
	/// of Y bytes, closed after sending when w is set, its local path xjz, remote name L and
	/// remote folder V) or a folder marker (its name E; d: "D" opens it, otherwise "E" closes it).
	/// </summary>
	internal sealed class evo {
		public bool d = true;
		public long Y = 0;
		public BSi b = null;
		public string xjz = "";
		public string L = "";
		public string V = "";
		public string E = "";
		public bool w = false;
	}
}
