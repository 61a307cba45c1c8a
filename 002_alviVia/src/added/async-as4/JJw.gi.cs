/*
 * Supplies hand-written async state machines for JJw methods. Each nested class holds a method
 * builder, the JJw instance and the call's arguments as public fields, and its MoveNext starts one
 * task and reports that task's outcome to the builder. Most derive from Machine, which runs Body
 * once, registers with the builder while the task is pending and calls Done once it resumes. Their
 * Body either forwards to a JJw method or, for giU and giR, is written out inline. gig drives a
 * typed Task<JwP> itself, without that base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The async state machines of JJw's methods that the first commit starts but does not hold.
	/// Each runs its method's body (a task: the first commit's body where one stands in the JJw
	/// pieces, else the sync twin Bwx's, ported) and completes the method's builder with it.
	/// </summary>
	internal abstract partial class JJw {
		/// <summary>Runs Body once and hands its outcome to the builder (Done).</summary>
		private abstract class Machine : IAsyncStateMachine {
			/// <summary>
			/// Null until the first MoveNext. Once set, a later MoveNext skips Body and goes
			/// straight to Done, so Body runs at most once per machine.
			/// </summary>
			private Task task;
			protected abstract Task Body();
			protected abstract void Wait(ref TaskAwaiter awaiter);
			protected abstract void Done(Task finished);

			public void MoveNext() {
				if (task == null) {
					try {
						task = Body();
					} catch (Exception ex) {
						// A synchronous throw from Body becomes a faulted task, so the builder
						// receives it through Done and SetException rather than having it escape
						// MoveNext.
						TaskCompletionSource<int> failed = new TaskCompletionSource<int>();
						failed.SetException(ex);
						task = failed.Task;
					}
					// A task that has already finished, as after a synchronous throw, falls
					// through to Done in this same call without registering a continuation.
					if (!task.IsCompleted) {
						TaskAwaiter awaiter = task.GetAwaiter();
						// The builder calls MoveNext again once the task finishes; until then its
						// own task stays incomplete.
						Wait(ref awaiter);
						return;
					}
				}
				Done(task);
			}

			/// <summary>
			/// Left empty: each machine is a class instance, so the builder keeps the same object
			/// it was given.
			/// </summary>
			public void SetStateMachine(IAsyncStateMachine machine) {
			}

			/// <summary>The exception a finished task ended with, or null.</summary>
			protected static Exception Error(Task finished) {
				// Cancellation is tested first because a canceled task has no Exception. A faulted
				// task yields the first inner exception of its AggregateException, so callers see
				// the original exception type.
				if (finished.IsCanceled) return new TaskCanceledException(finished);
				return finished.IsFaulted ? finished.Exception.InnerException : null;
			}
		}

		// SaveAsyncReceiptInfo
		private sealed class giL : Machine {
			public AsyncTaskMethodBuilder a;
			public JJw k;
			public string Y, R;
			public int v;
			protected override Task Body() { return k.Y(Y, R); }
			protected override void Wait(ref TaskAwaiter awaiter) { giL self = this; a.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			/// <summary>
			/// Machines with an untyped builder call SetResult with no value. The typed ones, giS,
			/// gia and gin, read the result from the finished task instead.
			/// </summary>
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) a.SetException(e); else a.SetResult(); }
		}

		// ReadAsyncReceiptInfo
		private sealed class giS : Machine {
			public AsyncTaskMethodBuilder<string> I;
			public JJw A;
			public string Y;
			public int s;
			protected override Task Body() { return A.O(Y); }
			protected override void Wait(ref TaskAwaiter awaiter) { giS self = this; I.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			/// <summary>
			/// The cast needs A.O's task to be a Task&lt;string&gt;, and it runs only after Error
			/// found no exception.
			/// </summary>
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) I.SetException(e); else I.SetResult(((Task<string>)finished).Result); }
		}

		// ReadOriginalMessage
		private sealed class gia : Machine {
			public AsyncTaskMethodBuilder<string> h;
			public JJw B;
			public string s;
			public int e;
			protected override Task Body() { return B.Gq(s); }
			protected override void Wait(ref TaskAwaiter awaiter) { gia self = this; h.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception x = Error(finished); if (x != null) h.SetException(x); else h.SetResult(((Task<string>)finished).Result); }
		}

		// Keeps the message sent for an asynchronous receipt
		private sealed class gib : Machine {
			public AsyncTaskMethodBuilder O;
			public JJw v;
			public string A;
			public int s;
			protected override Task Body() { return v.Ga(A); }
			protected override void Wait(ref TaskAwaiter awaiter) { gib self = this; O.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) O.SetException(e); else O.SetResult(); }
		}

		// BuildReceipt
		private sealed class gif : Machine {
			public AsyncTaskMethodBuilder R;
			public JJw M;
			public string W, E, O;
			public int h;
			protected override Task Body() { return M.l(W, E, O); }
			protected override void Wait(ref TaskAwaiter awaiter) { gif self = this; R.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) R.SetException(e); else R.SetResult(); }
		}

		// CheckMessageIdFile
		private sealed class gin : Machine {
			public AsyncTaskMethodBuilder<int> v;
			public JJw Y;
			public bool hnz;
			public string a, o;
			public int hny;
			protected override Task Body() { return Y.t(hnz, a, o); }
			protected override void Wait(ref TaskAwaiter awaiter) { gin self = this; v.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			/// <summary>
			/// Same pattern with an int result, from Y.t called with hnz, a and o in that order.
			/// </summary>
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) v.SetException(e); else v.SetResult(((Task<int>)finished).Result); }
		}

		// ReadMessage
		private sealed class gip : Machine {
			public AsyncTaskMethodBuilder Y;
			public JJw B;
			public int h;
			protected override Task Body() { return B.ReadMessageAsync(); }
			protected override void Wait(ref TaskAwaiter awaiter) { gip self = this; Y.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) Y.SetException(e); else Y.SetResult(); }
		}

		// ParseMessagingHeader
		private sealed class giV : Machine {
			public AsyncTaskMethodBuilder A;
			public JJw v;
			public int Y;
			protected override Task Body() { return v.ParseMessagingHeaderAsync(); }
			protected override void Wait(ref TaskAwaiter awaiter) { giV self = this; A.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) A.SetException(e); else A.SetResult(); }
		}

		// ParseRequest
		private sealed class giX : Machine {
			public AsyncTaskMethodBuilder v;
			public JJw l;
			public int M;
			protected override Task Body() { return l.ParseRequestAsync(); }
			protected override void Wait(ref TaskAwaiter awaiter) { giX self = this; v.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) v.SetException(e); else v.SetResult(); }
		}

		// ParseUserMessage
		private sealed class giJ : Machine {
			public AsyncTaskMethodBuilder e;
			public JJw s;
			public oB v;
			public oJ a;
			public int t;
			protected override Task Body() { return s.ParseUserMessageAsync(v, a); }
			protected override void Wait(ref TaskAwaiter awaiter) { giJ self = this; e.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception x = Error(finished); if (x != null) e.SetException(x); else e.SetResult(); }
		}

		// BuildMessagingHeader
		private sealed partial class gig {
			private Task<JwP> task;

			/// <summary>
			/// Does not use Machine, so the task stays typed as Task&lt;JwP&gt; and GetResult gives
			/// the JwP without a cast.
			/// </summary>
			void IAsyncStateMachine.MoveNext() {
				try {
					if (task == null) {
						// A throw from BuildMessagingHeaderAsync itself, or a fault rethrown by
						// GetResult after resuming, lands in the catch and goes to SetException.
						task = A.BuildMessagingHeaderAsync(I, U, b, O, x);
						if (!task.IsCompleted) {
							TaskAwaiter<JwP> awaiter = task.GetAwaiter();
							gig self = this;
							hlm.AwaitUnsafeOnCompleted(ref awaiter, ref self);
							return;
						}
					}
					// s is set to -2 on both the success and the failure path, each time before
					// the builder is completed.
					s = -2;
					hlm.SetResult(task.GetAwaiter().GetResult());
				} catch (Exception ex) {
					s = -2;
					hlm.SetException(ex);
				}
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) {
			}
		}

		// BuildUserMessage: its body is Jgi (JJw.UserMessage.cs)
		private sealed partial class giq : Machine {
			public AsyncTaskMethodBuilder Y;
			public JJw hnf;
			public og hne;
			public JwP s;
			public string j;
			public int M;
			private JeP r, b;
			private bool d, hnk;
			private Joi hng;
			private JeB hnh, c, h;
			private JMq hnj;
			private JaJ v;
			private string hnm;
			private object hnl, hnp;
			private Jqo hnn;
			private Jqz hno;
			private JMv hnq;
			private Jfi hnr;
			private int hnt, i;
			private Exception hnu, hnv;
			protected override Task Body() { return Jgi(); }
			protected override void Wait(ref TaskAwaiter awaiter) { giq self = this; Y.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) Y.SetException(e); else Y.SetResult(); }
		}

		// WriteError (Bwx)
		private sealed class giU : Machine {
			public AsyncTaskMethodBuilder M;
			public JJw I;
			public og Y;
			public JeJ j;
			public int W;

			/// <summary>
			/// Works through the error j in a fixed order: the Error name, then errorCode and
			/// severity unconditionally (severity through lz first). Next come origin, category,
			/// refToMessageInError, shortDescription and Description, each only when JqY.bL returns
			/// false for its value, and finally Y.cn.
			/// </summary>
			protected override async Task Body() {
				const string ns = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
				await Y.Y(I.y + ":Error", ns);
				await Y.a("errorCode", "", j.Y());
				await Y.a("severity", "", lz(j.R()));
				if (!JqY.bL(j.o())) await Y.a("origin", "", j.o());
				if (!JqY.bL(j.B())) await Y.a("category", "", j.B());
				if (!JqY.bL(j.L())) await Y.a("refToMessageInError", "", j.L());
				if (!JqY.bL(j.t())) await Y.a("shortDescription", "", j.t());
				if (!JqY.bL(j.D())) await Y.M(I.y + ":Description", ns, j.D());
				// Runs only after every value has been read from j, and before the closing Y.cn
				// call.
				j.H(false);
				await Y.cn();
			}

			protected override void Wait(ref TaskAwaiter awaiter) { giU self = this; M.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception e = Error(finished); if (e != null) M.SetException(e); else M.SetResult(); }
		}

		// WriteSignalMessage (Bwx)
		private sealed class giR : Machine {
			public AsyncTaskMethodBuilder hnb;
			public JJw e;
			public og M;
			public string hnc, P, G, f;
			public bool j;
			public int d;

			protected override async Task Body() {
				const string ns = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
				// Returns before any write when JqY.bL is true for hnc and e.hiy is empty. With
				// hnc in that state but one entry in e.hiy, writing goes ahead.
				if (JqY.bL(hnc) && e.hiy.Count == 0) return;
				await M.Y(e.y + ":SignalMessage", ns);
				await M.Y(e.y + ":MessageInfo", ns);
				await M.M(e.y + ":Timestamp", ns, G);
				await M.M(e.y + ":MessageId", ns, P);
				if (!JqY.bL(f)) await M.M(e.y + ":RefToMessageId", ns, f);
				// Comes after the Timestamp, MessageId and optional RefToMessageId calls, so those
				// stay ahead of whatever the j branch writes. The final cn call follows the
				// branch.
				await M.cn();
				// j picks the content: true sends every entry of e.hiy through e.M, false writes
				// hnc through M.a. For example, j true with two entries gives two e.M calls.
				if (j) {
					// Each call is awaited before the next, so entries go out in list order. An
					// entry that is not a JeJ fails the cast.
					for (int index = 0; index < e.hiy.Count; index++) await e.M(M, (JeJ)e.hiy[index]);
				} else {
					await M.a(hnc);
				}
				await M.cn();
			}

			protected override void Wait(ref TaskAwaiter awaiter) { giR self = this; hnb.AwaitUnsafeOnCompleted(ref awaiter, ref self); }
			protected override void Done(Task finished) { Exception x = Error(finished); if (x != null) hnb.SetException(x); else hnb.SetResult(); }
		}
	}
}
