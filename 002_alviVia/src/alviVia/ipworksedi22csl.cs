/*
 * Copies a stream asynchronously in chunks, and forwards received bytes to an attached handler.
 * The state machine reads up to 131072 bytes per call from v into one reused buffer and passes
 * each filled prefix to a, until a read returns zero or less. JiC keeps an optional JoP target,
 * sets a flag when a target is attached, and hands incoming arrays to it.
 */
namespace alviVia {
	internal sealed partial class Jix:Jia, Jii, JiN {
		private sealed partial class pOe:System.Runtime.CompilerServices.IAsyncStateMachine {
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int state=M;
				try {
					if (state!=0) {
						kjl=0;
						// The buffer is allocated only on first entry, because a resume (state 0)
						// must keep the same buffer the pending read fills.
						I=new byte[131072];
					}
					try {
						while (true) {
							System.Runtime.CompilerServices.TaskAwaiter<int> an;
							if (state==0) {
								an=A;
								A=default(System.Runtime.CompilerServices.TaskAwaiter<int> );
								M=state=-1;
							} else {
								an=this.v.WG(I).GetAwaiter();
								if (!an.IsCompleted) {
									// Saving state 0 and the awaiter lets the next MoveNext skip
									// the read and collect its result.
									M=state=0;
									A=an;
									pOe machine=this;
									l.AwaitUnsafeOnCompleted(ref an, ref machine);
									return;
								}
							}
							N=an.GetResult();
							if ((kjl=N)<=0)
								break;
							a.B(I, kjl);
						}
					} catch(System.IO.IOException ex) {
						s=ex;
						throw new Jqo(115, "An I/O exception has occurred: "+Jqo.B(s));
					}
				} catch(System.Exception tp) {
					// State -2 marks completion, and the buffer is dropped on both exit paths.
					M=-2;
					I=null;
					l.SetException(tp); return;
				}
				M=-2;
				I=null;
				l.SetResult();
			}
			
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine ab) {
			}
		}
	}
	internal sealed class JiC:Jur {
		internal JoP Y;
		
		public JiC(object ab, object ac):base (ab, ac) {
			Y=null;
		}
		
		public void M(JoP ab) {
			Y=ab;
			// The flag passed to B is true only while a target is attached.
			this.B(Y!=null);
		}
		
		public void E() {
			this.NJ();
			this.M(null);
		}
		
		protected internal override void br(byte[] ab, string ac, long ak, int al) {
			// The whole array is forwarded; ac, ak and al are ignored.
			if (Y!=null)
				Y.w(ab);
		}
	}
}
