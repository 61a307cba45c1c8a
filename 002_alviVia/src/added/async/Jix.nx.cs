namespace alviVia {
	/// <summary>
	/// The rest of Jix's async stream reader nx, the async twin of z (Jix.EncodeAndEvents.cs): it reads a stream to
	/// its end in 128 KB chunks into a buffer, and an IOException becomes error 115. Its state machine
	/// pOe is written out in ipworksedi22csl.cs; this piece holds the fields its MoveNext uses and the
	/// method that starts it. Jix.VerifyAsync.cs and Jix.EncodeAsync.cs await nx. It becomes Jix.nx.cs when the Jix pieces
	/// come into the build (they wait for Jig, which waits for JNw).
	/// </summary>
	internal sealed partial class Jix {
		private static System.Threading.Tasks.Task nx(JaJ v, JoP a) {
			pOe machine = new pOe();
			machine.v = v;
			machine.a = a;
			machine.l = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.M = -1;
			machine.l.Start(ref machine);
			return machine.l.Task;
		}

		private sealed partial class pOe {
			// M the state, A the awaiter kept over a pending read, I the buffer, kjl and N the count
			// read, v the stream, a the buffer filled, s the I/O failure, l the builder of nx's task.
			internal int M;
			internal System.Runtime.CompilerServices.TaskAwaiter<int> A;
			internal byte[] I;
			internal int kjl;
			internal int N;
			internal JaJ v;
			internal JoP a;
			internal System.IO.IOException s;
			internal System.Runtime.CompilerServices.AsyncTaskMethodBuilder l;
		}
	}
}
