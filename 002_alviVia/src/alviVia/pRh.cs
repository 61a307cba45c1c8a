/*
 * Handles an incoming start-of-file record. Q parses imx from offset 4 with inc, and its values
 * are copied to session fields, with extra fields only when inc is 3. The local path v[0] is built
 * from inp and Q.cF(ipt). f(...) then gets one-element arrays through which it can reject the
 * file, change the path, change the overwrite flag and supply an error. A rejection, or an
 * existing file when overwrite is off, sets iph and ipi and awaits lK(51); otherwise h(...) is
 * called, inu is reset and lK(50) is awaited. States 0 and 1 are the two suspension points, and
 * both finish the method.
 */
using nsoftware.IPWorksEDI;
using System.Runtime.CompilerServices;

namespace alviVia
{
	internal sealed partial class AsyncOftpSession : Ku
	{
		private sealed class pRh : IAsyncStateMachine
		{
			public int W;
			public AsyncTaskMethodBuilder irl;
			public AsyncOftpSession M;
			private bool[] accepted;
			private bool[] overwrite;
			private int[] errorCode;
			private string[] errorText;
			private TaskAwaiter pendingAwaiter;
			void IAsyncStateMachine.MoveNext()
			{
				int num = W;
				try
				{
					TaskAwaiter awaiter;
					pRh stateMachine;
					if (num == 0 || num == 1)
					{
						awaiter = pendingAwaiter;
						pendingAwaiter = default(TaskAwaiter);
						W = (num = -1);
						awaiter.GetResult();
					}
					else
					{
						// ing and ine are set before anything is parsed.
						M.ing = true;
						M.ine = false;
						M.Q.n(M.imx, 4, M.inc);
						M.l = M.Q.E();
						M.inn = M.Q.C();
						M.i = M.Q.z();
						// inw is reset only for i values 2 and 3, the same values for which pRX
						// counts records.
						if (M.i == 2 || M.i == 3)
						{
							M.inw = 0;
						}
						M.inv = M.Q.Jv();
						// Only inc value 3 fills D, ind, inf and inr.
						if (M.inc == 3)
						{
							M.inx = M.Q.JJ();
							M.D = M.Q.Jy();
							M.ind = M.Q.JL() == 1;
							M.inf = JqY.KQ(M.Q.X(), "Y");
							M.inr = M.Q.t();
						}
						else
						{
							M.inx = M.Q.JJ();
						}
						// An empty inp leaves v[0] empty. Otherwise the name is joined with the
						// platform separator: "in" and "A.DAT" give "in/A.DAT" on Unix.
						M.v[0] = ((M.inp.Length > 0) ? System.IO.Path.Combine(M.inp, M.Q.cF(M.ipt)) : "");
						// The defaults are accept, the current O, error code 0 and an empty text,
						// and f(...) may overwrite any of them.
						accepted = new bool[]
						{
							true
						};
						overwrite = new bool[]
						{
							M.O
						};
						errorCode = new int[1];
						errorText = new string[]
						{
							""
						};
						M.f(M.Q.L(), M.Q.ca(M.imw.H()), M.Q.C(), M.Q.E(), accepted, M.v, overwrite, errorCode, errorText);
						if (M.UO() && !M.Ut())
						{
							M.Q.JH();
						}
						// O takes the value chosen by f(...) even when the file is rejected.
						M.O = overwrite[0];
						// iph is cleared so that a non-empty value below means the file is
						// refused.
						M.iph = "";
						if (!accepted[0])
						{
							// When f(...) gives no text, the text comes from JMg.S on the mapped
							// code.
							M.iph = JMg.a(errorCode[0]);
							M.ipi = errorText[0];
							if (M.ipi == null || M.ipi.Length == 0)
							{
								M.ipi = JMg.S(M.iph);
							}
						}
						else if (M.ipo != null)
						{
							// With ipo set, the path is cleared and the existing-file check is
							// skipped.
							M.v[0] = "";
						}
						else if (!overwrite[0] && new Jox(M.v[0]).j())
						{
							// This stores the code as the string "13".
							M.iph = 13.ToString() ?? "";
							M.ipi = "File exists and overwrite is set to false.";
						}
						if (M.iph.Length > 0)
						{
							awaiter = M.lK(51).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								W = (num = 0);
								pendingAwaiter = awaiter;
								stateMachine = this;
								irl.AwaitUnsafeOnCompleted<TaskAwaiter, pRh>(ref awaiter, ref stateMachine);
								return;
							}
						}
						else
						{
							M.h(0, M.v, M.Q.L(), M.Q.ca(M.imw.H()), M.Q.C(), M.Q.E());
							// inu starts from zero for the new file, which pRX later compares with
							// nL().
							M.inu = 0;
							awaiter = M.lK(50).GetAwaiter();
							if (!awaiter.IsCompleted)
							{
								W = (num = 1);
								pendingAwaiter = awaiter;
								stateMachine = this;
								irl.AwaitUnsafeOnCompleted<TaskAwaiter, pRh>(ref awaiter, ref stateMachine);
								return;
							}
						}
						awaiter.GetResult();
					}
				}
				catch (global::System.Exception ex)
				{
					W = -2;
					accepted = null;
					overwrite = null;
					errorCode = null;
					errorText = null;
					irl.SetException(ex);
					return;
				}
				W = -2;
				accepted = null;
				overwrite = null;
				errorCode = null;
				errorText = null;
				irl.SetResult();
			}
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine stateMachine)
			{
			}
		}
	}
}
