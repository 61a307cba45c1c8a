/*
 * Handles an incoming record. The length comes from bytes 5 and 6 via JBr.be, and that many bytes
 * from offset 7 are loaded into a new AsyncSmimeEngine. The engine then receives the results of
 * W.j(1) and W.j(10) through M and j, and U("parseInternalHeaders=false") and n() are awaited. If
 * any of these steps throws, t(12, "Authentication failed: ...") is awaited and event 671 is
 * raised. Otherwise an "S" packet carrying message.wz() is sent through ld. States 0 to 3 are the
 * engine steps, 4 is the failure report and 5 is the response send.
 */
using nsoftware.IPWorksEDI;
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
    internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pUZ : IAsyncStateMachine
		{
			public int M;
			public AsyncTaskMethodBuilder O;
			public AsyncOftpSession W;
			private int length;
			private byte[] payload;
			private AsyncSmimeEngine message;
			private JBr response;
			private object caught;
			private int failed;
			private AsyncSmimeEngine firstTarget;
			private No firstItem;
			private AsyncSmimeEngine secondTarget;
			private No secondItem;
			private Exception error;
			private string errorMessage;
			private TaskAwaiter<No> pendingItemAwaiter;
			private TaskAwaiter<string> pendingTextAwaiter;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = M;
				try
				{
					pUZ stateMachine;
					// The unsigned test is true only for -1, so setup runs once on a fresh start
					// and resumptions keep the existing payload and message.
					if ((uint)num > 5u)
					{
						// For example, a length of 10 takes bytes 7 to 16 of imx.
						length = JBr.be(W.imx[5], W.imx[6]);
						payload = JqY.S(W.imx, 7, length);
						message = new AsyncSmimeEngine(new JMB(W), new object());
						failed = 0;
					}
					// States 4 and 5 resume after the engine block, so that block is skipped.
					if (num != 4 && num != 5)
					{
						try
						{
							// Each later state skips all earlier steps; for example, resuming in
							// state 2 goes straight to the U(...) await.
							if (num != 1 && num != 2 && num != 3)
							{
								TaskAwaiter<No> awaiter;
								if (num == 0)
								{
									awaiter = pendingItemAwaiter;
									pendingItemAwaiter = default(TaskAwaiter<No>);
									num = (M = -1);
								}
								else
								{
									message.UF(payload);
									// firstTarget keeps the engine across the await, so M is
									// applied to the same instance.
									firstTarget = message;
									awaiter = W.j(1).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										M = (num = 0);
										pendingItemAwaiter = awaiter;
										stateMachine = this;
										O.AwaitUnsafeOnCompleted<TaskAwaiter<No>, pUZ>(ref awaiter, ref stateMachine);
										return;
									}
								}
								firstItem = awaiter.GetResult();
								firstTarget.M(firstItem);
								firstTarget = null;
								firstItem = null;
							}
							if (num != 2 && num != 3)
							{
								TaskAwaiter<No> awaiter4;
								if (num == 1)
								{
									awaiter4 = pendingItemAwaiter;
									pendingItemAwaiter = default(TaskAwaiter<No>);
									num = (M = -1);
								}
								else
								{
									secondTarget = message;
									// The second fetch uses argument 10, and its result goes to j
									// rather than M.
									awaiter4 = W.j(10).GetAwaiter();
									if (!awaiter4.IsCompleted)
									{
										M = (num = 1);
										pendingItemAwaiter = awaiter4;
										stateMachine = this;
										O.AwaitUnsafeOnCompleted<TaskAwaiter<No>, pUZ>(ref awaiter4, ref stateMachine);
										return;
									}
								}
								secondItem = awaiter4.GetResult();
								secondTarget.j(secondItem);
								secondTarget = null;
								secondItem = null;
							}
							if (num != 3)
							{
								TaskAwaiter<string> awaiter2;
								if (num == 2)
								{
									awaiter2 = pendingTextAwaiter;
									pendingTextAwaiter = default(TaskAwaiter<string>);
									num = (M = -1);
								}
								else
								{
									awaiter2 = message.U("parseInternalHeaders=false").GetAwaiter();
									if (!awaiter2.IsCompleted)
									{
										M = (num = 2);
										pendingTextAwaiter = awaiter2;
										stateMachine = this;
										O.AwaitUnsafeOnCompleted<TaskAwaiter<string>, pUZ>(ref awaiter2, ref stateMachine);
										return;
									}
								}
								awaiter2.GetResult();
							}
							TaskAwaiter awaiter3;
							if (num == 3)
							{
								awaiter3 = pendingAwaiter;
								pendingAwaiter = default(TaskAwaiter);
								num = (M = -1);
							}
							else
							{
								awaiter3 = message.n().GetAwaiter();
								if (!awaiter3.IsCompleted)
								{
									M = (num = 3);
									pendingAwaiter = awaiter3;
									stateMachine = this;
									O.AwaitUnsafeOnCompleted<TaskAwaiter, pUZ>(ref awaiter3, ref stateMachine);
									return;
								}
							}
							awaiter3.GetResult();
						}
						catch (Exception ex)
						{
							// The exception is stored and handled outside this try, which lets the
							// failure path await t(...) without being inside a catch.
							caught = ex;
							failed = 1;
						}
					}
					// Resuming in state 4, or a new failure, takes the failure path; state 5
					// always returns to the send path.
					if (num == 4 || (num != 5 && failed == 1))
					{
						TaskAwaiter awaiter5;
						if (num == 4)
						{
							awaiter5 = pendingAwaiter;
							pendingAwaiter = default(TaskAwaiter);
							num = (M = -1);
						}
						else
						{
							error = (Exception)caught;
							errorMessage = "Authentication failed: " + Jqo.B(error);
							awaiter5 = W.t(12, errorMessage).GetAwaiter();
							if (!awaiter5.IsCompleted)
							{
								M = (num = 4);
								pendingAwaiter = awaiter5;
								stateMachine = this;
								O.AwaitUnsafeOnCompleted<TaskAwaiter, pUZ>(ref awaiter5, ref stateMachine);
								return;
							}
						}
						awaiter5.GetResult();
						// The event is raised only after t(...) completes, and it uses the same
						// message.
						W.FireError(671, errorMessage);
					}
					else
					{
						TaskAwaiter awaiter6;
						if (num == 5)
						{
							awaiter6 = pendingAwaiter;
							pendingAwaiter = default(TaskAwaiter);
							num = (M = -1);
						}
						else
						{
							// caught is cleared only on the success path.
							caught = null;
							response = new JBr(true);
							response.L("S");
							response.w(message.wz());
							// The task finishes once ld has completed sending the response.
							awaiter6 = W.ld(response).GetAwaiter();
							if (!awaiter6.IsCompleted)
							{
								M = (num = 5);
								pendingAwaiter = awaiter6;
								stateMachine = this;
								O.AwaitUnsafeOnCompleted<TaskAwaiter, pUZ>(ref awaiter6, ref stateMachine);
								return;
							}
						}
						awaiter6.GetResult();
					}
				}
				catch (global::System.Exception ex2)
				{
					// payload, message and response are released on both exits.
					M = -2;
					payload = null;
					message = null;
					response = null;
					O.SetException(ex2);
					return;
				}
				M = -2;
				payload = null;
				message = null;
				response = null;
				O.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
