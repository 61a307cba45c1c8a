/*
 * Drives AsyncFtpSession's async members through small state machines. Each nested class holds a
 * task builder, the session it works on, a state field and, for members that take one, an
 * argument, and its MoveNext hands them to Step. Step starts the member's body task once and
 * suspends the machine on that task if it is still running. On the next MoveNext it moves the
 * body's outcome into the builder's task. The generic Step does the same for bodies that return a
 * value. Step calls the body only when the state is -1, so that must be the state before the first
 * MoveNext.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The state machines of AsyncFtpSession's async members that have none in the first commit: each runs the
	/// member's body (the named method) through Step, the one await pattern they all share.
	/// </summary>
	internal sealed partial class AsyncFtpSession : Sz {
		/// <summary>
		/// One MoveNext step for a body without a result. It starts the body on the first call, or
		/// resumes after the awaited task finished, then completes the builder's task with the
		/// body's outcome.
		/// </summary>
		private static void Step(ref AsyncTaskMethodBuilder builder, ref int state, ref TaskAwaiter awaiter, Func<Task> body, IAsyncStateMachine machine) {
			try {
				// -1 marks the first call. Any other state means the machine is being resumed, so
				// the stored awaiter is read rather than the body run again.
				if (state == -1) {
					// The state is set before the body runs, so a resumed MoveNext, or a body that
					// throws at once, never starts the body a second time.
					state = 0;
					awaiter = body().GetAwaiter();
					if (!awaiter.IsCompleted) {
						// Registers this machine as the continuation and returns. When the body's
						// task ends, MoveNext runs again with state 0 and falls through to
						// GetResult.
						builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
						return;
					}
				}
				// -2 marks the machine finished. GetResult rethrows any exception the body's task
				// ended with, and the catch below turns it into the builder's faulted task.
				state = -2;
				awaiter.GetResult();
			} catch (Exception e) {
				// Catches failures of the body call itself as well as of the awaited task, so the
				// caller always sees them through the returned task.
				builder.SetException(e);
				return;
			}
			builder.SetResult();
		}

		/// <summary>
		/// The same step for a body that returns a value, which becomes the result of the builder's
		/// task.
		/// </summary>
		private static void Step<T>(ref AsyncTaskMethodBuilder<T> builder, ref int state, ref TaskAwaiter<T> awaiter, Func<Task<T>> body, IAsyncStateMachine machine) {
			T result;
			try {
				if (state == -1) {
					state = 0;
					awaiter = body().GetAwaiter();
					if (!awaiter.IsCompleted) {
						builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
						return;
					}
				}
				state = -2;
				result = awaiter.GetResult();
			} catch (Exception e) {
				builder.SetException(e);
				return;
			}
			// SetResult sits after the try, so only failures of the body and of the await reach
			// SetException.
			builder.SetResult(result);
		}

		/// <summary>
		/// W is the builder, j the session and v the state.
		/// </summary>
		private sealed class KZ : IAsyncStateMachine {
			public AsyncTaskMethodBuilder<string> W; public AsyncFtpSession j; public int v; private TaskAwaiter<string> awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref W, ref v, ref awaiter, j.FileTimeLocal, this); }
			/// <summary>
			/// Nothing is stored: the machine is a class, so the builder already holds it by
			/// reference.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// doe is the builder, k the session and P the state.
		/// </summary>
		private sealed class Yh : IAsyncStateMachine {
			public AsyncTaskMethodBuilder<string> doe; public AsyncFtpSession k; public int P; private TaskAwaiter<string> awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref doe, ref P, ref awaiter, k.FileTimeRaw, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// b is the builder, M the session and A the state.
		/// </summary>
		private sealed class Yg : IAsyncStateMachine {
			public AsyncTaskMethodBuilder<long> b; public AsyncFtpSession M; public int A; private TaskAwaiter<long> awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref b, ref A, ref awaiter, M.FileSize, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// W is the builder, a the session and A the state.
		/// </summary>
		private sealed class Yp : IAsyncStateMachine {
			public AsyncTaskMethodBuilder<long> W; public AsyncFtpSession a; public int A; private TaskAwaiter<long> awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref W, ref A, ref awaiter, a.EXBody, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// J is the argument passed to SetTransferMode and v is the state; the lambda reads J when
		/// the body starts on the first MoveNext.
		/// </summary>
		private sealed class YV : IAsyncStateMachine {
			public AsyncTaskMethodBuilder dog; public AsyncFtpSession doh; public int J; public int v; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref dog, ref v, ref awaiter, () => doh.SetTransferMode(J), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// v is the argument for hKBody and A is the state.
		/// </summary>
		private sealed class YX : IAsyncStateMachine {
			public AsyncTaskMethodBuilder doi; public AsyncFtpSession W; public bool v; public int A; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref doi, ref A, ref awaiter, () => W.hKBody(v), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// G is the argument for hlBody and M is the state.
		/// </summary>
		private sealed class jx : IAsyncStateMachine {
			public AsyncTaskMethodBuilder t; public AsyncFtpSession doj; public int G; public int M; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref t, ref M, ref awaiter, () => doj.hlBody(G), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// j is the builder, W the session and d the state.
		/// </summary>
		private sealed class YU : IAsyncStateMachine {
			public AsyncTaskMethodBuilder j; public AsyncFtpSession W; public int d; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref j, ref d, ref awaiter, W.EqBody, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// d is the argument for ProcessAndRelease and j is the state.
		/// </summary>
		private sealed class YR : IAsyncStateMachine {
			public AsyncTaskMethodBuilder b; public AsyncFtpSession k; public int d; public int j; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref b, ref j, ref awaiter, () => k.ProcessAndRelease(d), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// M is the builder, h the session and e the state.
		/// </summary>
		private sealed class Yq : IAsyncStateMachine {
			public AsyncTaskMethodBuilder M; public AsyncFtpSession h; public int e; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref M, ref e, ref awaiter, h.ConnectAndSecure, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		private sealed class Yf : IAsyncStateMachine {
			public AsyncTaskMethodBuilder W; public AsyncFtpSession I; public int M; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref W, ref M, ref awaiter, I.LogonAsync, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// M is the argument for OpenAsync and h is the state.
		/// </summary>
		private sealed class Yn : IAsyncStateMachine {
			public AsyncTaskMethodBuilder W; public AsyncFtpSession R; public bool M; public int h; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref W, ref h, ref awaiter, () => R.OpenAsync(M), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// v is the string passed to RunOperationWithArgumentAsync and j is the state.
		/// </summary>
		private sealed class YL : IAsyncStateMachine {
			public AsyncTaskMethodBuilder X; public AsyncFtpSession a; public string v; public int j; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref X, ref j, ref awaiter, () => a.RunOperationWithArgumentAsync(v), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// b is the builder, v the session and W the state.
		/// </summary>
		private sealed class jy : IAsyncStateMachine {
			public AsyncTaskMethodBuilder b; public AsyncFtpSession v; public int W; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref b, ref W, ref awaiter, v.InterruptBody, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// Q is the argument for hFBody and G is the state.
		/// </summary>
		private sealed class Ya : IAsyncStateMachine {
			public AsyncTaskMethodBuilder dow; public AsyncFtpSession v; public int Q; public int G; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref dow, ref G, ref awaiter, () => v.hFBody(Q), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}

		/// <summary>
		/// R is the argument for Operation and Y is the state.
		/// </summary>
		private sealed class Yb : IAsyncStateMachine {
			public AsyncTaskMethodBuilder a; public AsyncFtpSession v; public int R; public int Y; private TaskAwaiter awaiter;
			void IAsyncStateMachine.MoveNext() { Step(ref a, ref Y, ref awaiter, () => v.Operation(R), this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}
	
		private sealed partial class dt {
			void IAsyncStateMachine.MoveNext() { Step(ref dnd, ref I, ref v, dne.DtBody, this); }
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine machine) { }
		}
	}
}
