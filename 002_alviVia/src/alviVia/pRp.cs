/*
 * Handles an incoming header record parsed from imx at offset 4 with inc through ipd.X. The parsed
 * values go to BW, By and e(...), which may replace the hash text. When the decoded hash is
 * non-empty and Ut() is false, the hash is compared with ipd.a() and the content is run through an
 * AsyncSmimeEngine. Engine failures become event 683 and do not fault the task. Unlike pRV, no
 * event 671 follows. States 0 and 1 are the awaits on U(...) and R().
 */
using nsoftware.IPWorksEDI;
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRp : IAsyncStateMachine
		{
			public int W;
			public AsyncTaskMethodBuilder a;
			public AsyncOftpSession Y;
			private string[] hashText;
			private byte[] hash;
			private byte[] content;
			private AsyncSmimeEngine message;
			private Exception error;
			private TaskAwaiter<string> pendingTextAwaiter;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = W;
				try
				{
					// Only 0 and 1 pass this unsigned test, because -1 becomes a very large value;
					// resumption therefore skips the parsing step.
					bool process = (uint)num <= 1u;
					if (!process)
					{
						Y.ipd.X(Y.imx, 4, Y.inc);
						Y.BW(Y.ipd.X());
						Y.By(Y.ipd.B());
						hashText = new string[]
						{
							Y.ipd.w()
						};
						// hashText is passed as a one-element array, so e(...) can change the hash
						// text before JqY.j decodes it.
						Y.e(Y.ipd.R(), Y.ipd.j(Y.imw.H()), Y.ipd.X(), Y.ipd.B(), Y.ipd.H(), Y.ipd.j(), Y.ipd.D(), hashText, Y.ipd.P(), 0);
						hash = JqY.j(hashText[0]);
						content = Y.ipd.u();
						// Verification and the engine step both require a non-empty hash and Ut()
						// being false.
						process = hash.Length != 0 && !Y.Ut();
						if (process && !Jqz.u(hash, Y.ipd.a()))
						{
							// A failed comparison is only reported as event 682, and processing
							// continues.
							Y.FireError(682, "Invalid hash.");
						}
					}
					if (process)
					{
						try
						{
							pRp stateMachine;
							if (num != 1)
							{
								TaskAwaiter<string> awaiter;
								if (num == 0)
								{
									awaiter = pendingTextAwaiter;
									pendingTextAwaiter = default(TaskAwaiter<string>);
									W = (num = -1);
								}
								else
								{
									// A new engine is set up for each record with Uw(false), the
									// content and ioc.
									message = new AsyncSmimeEngine(new JMB(Y), new object());
									message.Uw(false);
									message.UF(content);
									message.F(Y.ioc);
									awaiter = message.U("parseInternalHeaders=false").GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										W = (num = 0);
										pendingTextAwaiter = awaiter;
										stateMachine = this;
										a.AwaitUnsafeOnCompleted<TaskAwaiter<string>, AsyncOftpSession.pRp>(ref awaiter, ref stateMachine);
										return;
									}
								}
								awaiter.GetResult();
							}
							TaskAwaiter awaiter2;
							// Resuming in state 1 skips the U(...) step, because it has already
							// finished.
							if (num == 1)
							{
								awaiter2 = pendingAwaiter;
								pendingAwaiter = default(TaskAwaiter);
								W = (num = -1);
							}
							else
							{
								awaiter2 = message.R().GetAwaiter();
								if (!awaiter2.IsCompleted)
								{
									W = (num = 1);
									pendingAwaiter = awaiter2;
									stateMachine = this;
									a.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRp>(ref awaiter2, ref stateMachine);
									return;
								}
							}
							awaiter2.GetResult();
							message = null;
						}
						catch (Exception ex)
						{
							error = ex;
							// Only the message text is raised as event 683, and the exception does
							// not reach the task.
							Y.FireError(683, Jqo.B(error));
						}
					}
				}
				catch (Exception ex)
				{
					// hashText, hash and content are released on either exit.
					W = -2;
					hashText = null;
					hash = null;
					content = null;
					a.SetException(ex);
					return;
				}
				W = -2;
				hashText = null;
				hash = null;
				content = null;
				a.SetResult();
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
