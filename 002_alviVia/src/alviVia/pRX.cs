/*
 * Processes an incoming data buffer in imx. From offset 5 it reads records, each preceded by one
 * length byte decoded by lt, and hands each record to M(imx, offset, length). When ing is false it
 * awaits AM() unless ine is already set, and then stops. Each call adds one to inu. Once inu
 * reaches nL(), a "C" packet is sent through ld and inu is reset. States 0 and 1 resume after
 * AM(), state 2 resumes after M, and state 3 resumes after ld.
 */
using System;
using System.Runtime.CompilerServices;

namespace alviVia
{
	internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRX : IAsyncStateMachine
		{
			public int U;
			public AsyncTaskMethodBuilder v;
			public AsyncOftpSession a;
			private int offset;
			private int length;
			private JBr packet;
			private global::System.Exception error;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = U;
				try
				{
					TaskAwaiter awaiter;
					pRX stateMachine;
					// After AM() nothing else follows, so resuming in state 0 or 1 goes straight
					// to completion.
					if (num == 0 || num == 1)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						U = (num = -1);
						awaiter.GetResult();
					}
					else
					{
						bool finished = false;
						// This block runs only on a fresh start; states 2 and 3 go directly to the
						// record loop or to the credit send.
						if (num != 2 && num != 3)
						{
							if (a.ing)
							{
								if (a.inz == null && a.ipo == null)
								{
									// Error 681 is thrown only when neither inz nor ipo is set, O
									// is false, v[0] is not empty and Jox(v[0]).j() is true.
									if (a.inz == null && !a.O && a.v[0].Length > 0 && new Jox(a.v[0]).j())
									{
										throw new Jqo(681, "Local file exists and overwrite is set to false.");
									}
								}
								// inu is counted once per call, not once per record, and offset 5
								// skips the bytes ahead of the first length byte.
								a.inu++;
								offset = 5;
							}
							else
							{
								if (!a.ine)
								{
									awaiter = a.AM().GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										U = (num = 0);
										pendingAwaiter = awaiter;
										stateMachine = this;
										v.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRX>(ref awaiter, ref stateMachine);
										return;
									}
									awaiter.GetResult();
								}
								// finished skips both the record loop and the credit check.
								finished = true;
							}
						}
						// Resuming in state 3 goes straight back into the credit send.
						bool sendCredit = num == 3;
						if (!finished && num != 3)
						{
							bool resumeWrite = num == 2;
							// The loop runs while bytes remain, or once more to collect the result
							// of an M call that was suspended in state 2.
							while (resumeWrite || offset < a.imx.Length)
							{
								if (resumeWrite)
								{
									awaiter = pendingAwaiter;
									pendingAwaiter = default(TaskAwaiter);
									U = (num = -1);
									resumeWrite = false;
								}
								else
								{
									// ing is checked again before every record, and when it is
									// false the loop ends the same way as on a fresh start.
									if (!a.ing)
									{
										if (!a.ine)
										{
											awaiter = a.AM().GetAwaiter();
											if (!awaiter.IsCompleted)
											{
												U = (num = 1);
												pendingAwaiter = awaiter;
												stateMachine = this;
												v.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRX>(ref awaiter, ref stateMachine);
												return;
											}
											awaiter.GetResult();
										}
										finished = true;
										break;
									}
									// For example, if lt yields 3 for the byte at offset 5, the
									// record covers bytes 6 to 8 and the next length byte is read
									// at offset 9.
									length = AsyncOftpSession.lt(JqY.S(a.imx, offset, 1));
									offset++;
									// Q.cM receives the record bytes only when UO() is true and
									// Ut() is false.
									if (a.UO() && !a.Ut())
									{
										a.Q.cM(JqY.S(a.imx, offset, length));
									}
									awaiter = a.M(a.imx, offset, length).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										U = (num = 2);
										pendingAwaiter = awaiter;
										stateMachine = this;
										v.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRX>(ref awaiter, ref stateMachine);
										return;
									}
								}
								awaiter.GetResult();
								offset += length;
								// inw counts records only when Ux() and Uf() are both false and i
								// is 2 or 3.
								if (!a.Ux() && !a.Uf() && (a.i == 2 || a.i == 3))
								{
									a.inw++;
								}
							}
							if (!finished)
							{
								// A(...) runs once after all records, and only when UV() is true.
								if (a.UV())
								{
									a.A(0, a.v[0], a.Q.L(), a.Q.ca(a.imw.H()), a.Q.C(), a.Q.E(), a.s, JY.bil);
								}
								// For example, with nL() returning 4, the credit packet goes out
								// on the call that brings inu to 4.
								sendCredit = a.inu >= a.nL();
							}
						}
						if (sendCredit)
						{
							try
							{
								if (num == 3)
								{
									awaiter = pendingAwaiter;
									pendingAwaiter = default(TaskAwaiter);
									U = (num = -1);
								}
								else
								{
									// The packet carries the command "C" and a two-position
									// reserved field.
									packet = new JBr(true);
									packet.L("C");
									packet.Y("", 2, "Reserved");
									awaiter = a.ld(packet).GetAwaiter();
									if (!awaiter.IsCompleted)
									{
										U = (num = 3);
										pendingAwaiter = awaiter;
										stateMachine = this;
										v.AwaitUnsafeOnCompleted<TaskAwaiter, AsyncOftpSession.pRX>(ref awaiter, ref stateMachine);
										return;
									}
								}
								awaiter.GetResult();
								// inu is reset only after the send succeeds, so a failed send
								// leaves the count in place.
								a.inu = 0;
								packet = null;
							}
							catch (global::System.Exception ex)
							{
								error = ex;
								// Any send failure is raised as Jqo 678, which faults the task.
								throw new Jqo(678, "Error sending packet: " + Jqo.B(error));
							}
						}
					}
				}
				catch (global::System.Exception t)
				{
					U = -2;
					v.SetException(t);
					return;
				}
				U = -2;
				v.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}

	}
}
