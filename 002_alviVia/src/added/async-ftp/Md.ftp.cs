using System.Threading;

namespace alviVia {
	internal partial class Md {
		private string logFile = "";

		/// <summary>The thread of the component that created the engine (g).</summary>
		protected internal Thread bvu {
			get { return owner; }
		}

		/// <summary>The file the engine logs to ("": none).</summary>
		public string C() {
			return logFile;
		}
	}
}
