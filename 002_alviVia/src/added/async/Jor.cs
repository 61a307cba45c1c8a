using System.Threading.Tasks;

namespace alviVia {
	/// <summary>Runs an engine Task to its end from synchronous code.</summary>
	internal static class Jor {
		/// <summary>Waits for the task; its exception, if any, is thrown as it is.</summary>
		public static void B(Task task) {
			task.GetAwaiter().GetResult();
		}

		/// <summary>Waits for the task and returns its result; its exception, if any, is thrown as it is.</summary>
		public static T o<T>(Task<T> task) {
			return task.GetAwaiter().GetResult();
		}
	}
}
