using nsoftware.IPWorksEDI;
using System.Runtime.CompilerServices;

namespace alviVia
{
	internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed partial class pRU : IAsyncStateMachine
		{
			public int k;
			public AsyncTaskMethodBuilder<string> j;
			public string I;
			public string f;
			public AsyncOftpSession iru;
			private Jaw irv;
			private Jad v;
			private bool b;
			private string e;
			private string irw;
			private string O;
			private AsyncSmimeEngine a;
			private AsyncSmimeEngine o;
			private No irx;
			private AsyncSmimeEngine m;
			private No c;
			private System.Exception Y;
			private Jhr iry;
			private System.Exception R;
			private System.IO.IOException M;
			private System.IO.IOException irz;
			private AsyncSmimeEngine w;
			private System.Exception G;
			private System.IO.IOException N;
			private System.IO.IOException W;
			private System.Exception X;
			/// <summary>
			/// There is one awaiter slot for each awaited result type: No, string and no result.
			/// </summary>
			private TaskAwaiter<No> h;
			private TaskAwaiter<string> isa;
			private TaskAwaiter P;
		}
	}
}
