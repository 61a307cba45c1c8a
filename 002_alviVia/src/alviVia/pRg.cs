/*
 * Reads the single character at offset 5 of imx. When it is "Y", or when imw exists and imw.E() is
 * true, the method awaits lK(82); otherwise it only sets X to 2. State 0 is the single suspension
 * point, and resuming there finishes the method.
 */
using nsoftware.IPWorksEDI;
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRg : IAsyncStateMachine
		{
			public int j;
			public AsyncTaskMethodBuilder X;
			public AsyncOftpSession b;
			private string flagText;
			private bool requested;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = j;
				try
				{
					TaskAwaiter awaiter;
					if (num == 0)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						j = (num = -1);
						awaiter.GetResult();
					}
					else
					{
						flagText = JqY.UC(b.imx, 5, 1);
						requested = b.imw != null && b.imw.E();
						// Either condition on its own is enough to trigger lK(82).
						if (flagText.Equals("Y") | requested)
						{
							awaiter = b.lK(82).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								j = (num = 0);
								pendingAwaiter = awaiter;
								AsyncOftpSession.pRg stateMachine = this;
								X.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRg>(ref awaiter, ref stateMachine);
								return;
							}
							awaiter.GetResult();
						}
						else
						{
							// No await happens on this path; only X changes.
							b.X = 2;
						}
					}
				}
				catch (global::System.Exception e)
				{
					// flagText is released on both the faulted and the successful exit.
					j = -2;
					flagText = null;
					X.SetException(e);
					return;
				}
				j = -2;
				flagText = null;
				X.SetResult();
			}
			
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
