/*
 * Runs two awaited calls on R in order. R.Fy() is awaited only when R.nd() is true, and R.AV() is
 * always awaited afterwards. The pending awaiter is kept in irf between suspensions: state 0
 * resumes after Fy() and state 1 resumes after AV(). Completion and faults both go through e.
 */
using System.Runtime.CompilerServices;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed partial class pUm : IAsyncStateMachine
		{
			void IAsyncStateMachine.MoveNext()
			{
				int num = k;
				try
				{
					TaskAwaiter awaiter;
					pUm stateMachine;
					// State 1 goes only to the AV() result, while state 0 finishes Fy() and then
					// still starts AV().
					if (num != 1)
					{
						if (num == 0)
						{
							awaiter = irf;
							irf = default(TaskAwaiter);
							k = (num = -1);
							awaiter.GetResult();
						}
						else if (R.nd())
						{
							awaiter = R.Fy().GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								k = (num = 0);
								irf = awaiter;
								stateMachine = this;
								e.AwaitUnsafeOnCompleted<TaskAwaiter, pUm>(ref awaiter, ref stateMachine);
								return;
							}
							awaiter.GetResult();
						}
						awaiter = R.AV().GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							k = (num = 1);
							irf = awaiter;
							stateMachine = this;
							e.AwaitUnsafeOnCompleted<TaskAwaiter, pUm>(ref awaiter, ref stateMachine);
							return;
						}
					}
					else
					{
						awaiter = irf;
						irf = default(TaskAwaiter);
						k = (num = -1);
					}
					// One GetResult serves both the resumed AV() await and the one that completed
					// at once.
					awaiter.GetResult();
				}
				catch (global::System.Exception t)
				{
					// Any exception from Fy() or AV() faults the task through e.
					k = -2;
					e.SetException(t);
					return;
				}
				k = -2;
				e.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
