/*
 * Base channel that tracks its attachment to a session. NA attaches it, registers it with Jq and,
 * unless it is a JSr, asks the session to open it; M undoes the attachment. Subclasses override
 * the empty hooks for reset, copying, closing, data and requests.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia
{
	internal class JCh : JCt
	{
		protected internal bool j;
		protected internal bool w;
		protected internal int v;
		protected internal string W;
		protected internal int R;
		protected internal object mou;
		protected internal Jqo x;

		/// <summary>
		/// A channel built this way has no connection and the channel type "session".
		/// </summary>
		public JCh(string name) : base(null, "session", name)
		{
			j = false;
			w = false;
			v = 0;
			W = "";
			R = 0;
			h = null;
			mou = null;
			x = null;
		}

		public JCh(AsyncSshTransport connection, string channelType, string name) : base(connection, channelType, name)
		{
			j = false;
			w = false;
			v = 0;
			W = "";
			R = 0;
			h = null;
			mou = null;
			x = null;
		}

		public void n(bool value)
		{
			j = value;
		}

		public bool n()
		{
			return j;
		}

		public bool S()
		{
			return w;
		}

		public int g()
		{
			return R;
		}

		public void n(int code, string message)
		{
			x = new Jqo(code, message);
		}

		public virtual async System.Threading.Tasks.Task NA(JCK session)
		{
			w = true;
			h = session;
			// mou keeps the session's biz object, which JCS passes to Jq.r on close before M
			// clears it.
			mou = h.biz;
			UK(session);
			Uw(false);
			UA(false);
			Jq.l(session.JH(), L() ?? "", this);
			if (!(this is JSr))
			{
				await session.YV(this, null);
			}
		}

		/// <summary>
		/// Clears the session, the flags, the counters and the recorded error, and passes null to
		/// UK.
		/// </summary>
		public void M()
		{
			w = false;
			j = false;
			v = 0;
			R = 0;
			h = null;
			mou = null;
			x = null;
			UK(null);
		}

		public virtual void NK()
		{
		}

		public virtual void IG(JCh other)
		{
		}

		public virtual async System.Threading.Tasks.Task NQ()
		{
		}

		public virtual void NI()
		{
		}

		public virtual async System.Threading.Tasks.Task NQ(Kf packet)
		{
		}

		public virtual void As(string requestType, Kf packet, bool[] result)
		{
		}

		public virtual async System.Threading.Tasks.Task NK(Kf packet)
		{
		}
	}
}
