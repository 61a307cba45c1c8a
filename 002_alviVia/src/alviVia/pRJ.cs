/*
 * Finishes receiving a file and reports the result. On a fresh start it may call Q.JO(), then
 * releases the inz or ipo target and, when inq is not empty, awaits w(v[0], inq). A failure in
 * that part is raised as event 679 and also thrown as Jqo. It then sets ini, lets t(...) overwrite
 * it, may call o(...), and sets ine and y before calling Jq.r(biz).
 */
using nsoftware.IPWorksEDI;
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRJ : IAsyncStateMachine
		{
			public int v;
			public AsyncTaskMethodBuilder a;
			public AsyncOftpSession Y;
			private bool[] outcome;
			private Exception error;
			private TaskAwaiter<string> pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				// State -1 means a fresh start, 0 means resuming after the w(...) await, and -2
				// marks the method as finished.
				int num = this.v;
				try
				{
					// Q.JO() runs only on a fresh start, so resuming in state 0 does not call it a
					// second time.
					if (num != 0)
					{
						if (Y.UO() && !Y.Ut())
						{
							Y.Q.JO();
						}
					}
					try
					{
						TaskAwaiter<string> awaiter;
						if (num == 0)
						{
							awaiter = pendingAwaiter;
							pendingAwaiter = default(TaskAwaiter<string>);
							this.v = (num = -1);
							awaiter.GetResult();
						}
						else
						{
							if (Y.inz != null)
							{
								// inz is chosen over ipo, and ipo is released only when cdk is
								// true; inz is then nulled in either case.
								Y.inz.QN();
							}
							else if (Y.ipo != null && Y.cdk)
							{
								Y.ipo.QN();
							}
							Y.inz = null;
							// An empty inq skips the awaited step entirely, and control goes
							// straight to the completion bookkeeping.
							if (Y.inq.Length > 0)
							{
								awaiter = Y.w(Y.v[0], Y.inq).GetAwaiter();
								if (!awaiter.IsCompleted)
								{
									// The state and awaiter are stored before the continuation is
									// registered, because resumption reads them back in the num ==
									// 0 branch.
									this.v = (num = 0);
									pendingAwaiter = awaiter;
									AsyncOftpSession.pRJ stateMachine = this;
									a.AwaitUnsafeOnCompleted<TaskAwaiter<string>, AsyncOftpSession.pRJ>(ref awaiter, ref stateMachine);
									return;
								}
								awaiter.GetResult();
							}
						}
					}
					catch (global::System.Exception ex)
					{
						error = ex;
						Y.FireError(679, "Error closing file: " + Jqo.B(error));
						throw new Jqo(679, "Error closing file: " + Jqo.B(error));
					}
					Y.ini = true;
					// The one-element array lets t(...) replace ini, which is read back from
					// outcome[0] afterwards.
					outcome = new bool[]
					{
						Y.ini
					};
					Y.t(0, Y.v[0], Y.Q.L(), Y.Q.ca(Y.imw.H()), Y.Q.C(), Y.Q.E(), Y.ipc.j(), Y.ipc.D(), Y.s, Y.Q.D(), outcome);
					Y.ini = outcome[0];
					// o(...) runs only when Q.JM() is true and Q.C() equals ipa.D().
					if (Y.Q.JM() && Y.Q.C().Equals(Y.ipa.D()))
					{
						Y.o(Y.v[0], Y.Q.Jb());
					}
					Y.ine = true;
					Y.y = false;
					Jq.r(Y.biz);
				}
				catch (Exception ex)
				{
					// outcome is released on both the faulted and the successful exit.
					this.v = -2;
					outcome = null;
					a.SetException(ex);
					return;
				}
				this.v = -2;
				outcome = null;
				a.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
