/*
 * Handles an incoming header record. ipd parses imx from offset 4 with inc, and the parsed values
 * go to BW, By and e(...). When e(...) leaves a non-empty hash and Ut() is false, the hash is
 * checked against ipd.a() and the content is passed through an AsyncSmimeEngine. Engine failures
 * are raised as event 683 and do not fault the task. Whenever Ut() is false, the method ends by
 * raising event 671 with text from JMg.q(ipd.j()). States 0 and 1 are the two suspension points
 * inside the engine step.
 */
using nsoftware.IPWorksEDI;
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
	internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRV : IAsyncStateMachine
		{
			public int G;
			public AsyncTaskMethodBuilder v;
			public AsyncOftpSession s;
			private string[] hashText;
			private byte[] hash;
			private byte[] content;
			private AsyncSmimeEngine message;
			private Exception error;
			private string errorMessage;
			private TaskAwaiter<string> pendingTextAwaiter;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = G;
				try
				{
					// The uint cast turns -1 into 4294967295, so the test is true only for states
					// 0 and 1. Resuming therefore skips the parsing and goes back into the engine
					// block.
					bool process = (uint)num <= 1u;
					if (!process)
					{
						s.ipd.w(s.imx, 4, s.inc);
						s.BW(s.ipd.X());
						s.By(s.ipd.B());
						// A one-element array lets e(...) replace the hash text before it is
						// decoded.
						hashText = new string[]
						{
							s.ipd.w()
						};
						s.e(s.ipd.R(), s.ipd.j(s.imw.H()), s.ipd.X(), s.ipd.B(), s.ipd.H(), s.ipd.j(), s.ipd.D(), hashText, s.ipd.P(), 0);
						hash = JqY.j(hashText[0]);
						content = s.ipd.u();
						// An empty hash, or Ut() being true, skips both the hash check and the
						// engine step.
						process = hash.Length != 0 && !s.Ut();
						if (process && !Jqz.u(hash, s.ipd.a()))
						{
							// A mismatch only raises event 682, and the content is still processed
							// afterwards.
							s.FireError(682, "Invalid hash.");
						}
					}
					if (process)
					{
						try
						{
							pRV stateMachine;
							if (num != 1)
							{
								TaskAwaiter<string> awaiter;
								if (num == 0)
								{
									awaiter = pendingTextAwaiter;
									pendingTextAwaiter = default(TaskAwaiter<string>);
									G = (num = -1);
								}
								else
								{
									// The engine gets Uw(false), the content and ioc before
									// U("parseInternalHeaders=false") and then R() are awaited in
									// that order.
									message = new AsyncSmimeEngine(new JMB(s), new object());
									message.Uw(false);
									message.UF(content);
									message.F(s.ioc);
									awaiter = message.U("parseInternalHeaders=false").GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										G = (num = 0);
										pendingTextAwaiter = awaiter;
										stateMachine = this;
										v.AwaitUnsafeOnCompleted<TaskAwaiter<string>, AsyncOftpSession.pRV>(ref awaiter, ref stateMachine);
										return;
									}
								}
								awaiter.GetResult();
							}
							TaskAwaiter awaiter2;
							if (num == 1)
							{
								awaiter2 = pendingAwaiter;
								pendingAwaiter = default(TaskAwaiter);
								G = (num = -1);
							}
							else
							{
								awaiter2 = message.R().GetAwaiter();
								if (!awaiter2.IsCompleted)
								{
									G = (num = 1);
									pendingAwaiter = awaiter2;
									stateMachine = this;
									v.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRV>(ref awaiter2, ref stateMachine);
									return;
								}
							}
							awaiter2.GetResult();
							// message is cleared only when both awaits succeed.
							message = null;
						}
						catch (global::System.Exception t)
						{
							// The exception is raised as event 683 and then swallowed, so
							// execution continues to the check below.
							error = t;
							s.FireError(683, Jqo.B(error));
						}
					}
					// Event 671 is raised whenever Ut() is false, whether or not the engine step
					// failed.
					if (!s.Ut())
					{
						errorMessage = JMg.q(s.ipd.j());
						s.FireError(671, errorMessage);
						errorMessage = null;
					}
				}
				catch (Exception ex)
				{
					// The buffers are released on both exits so the finished state machine does
					// not hold on to them.
					G = -2;
					hashText = null;
					hash = null;
					content = null;
					v.SetException(ex);
					return;
				}
				G = -2;
				hashText = null;
				hash = null;
				content = null;
				v.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
