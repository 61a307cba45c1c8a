/*
 * Holds an SSH session channel's pseudo-terminal settings, command, stored payload and reported
 * exit status. Incoming data and stderr-type extended data go to the owning session's callbacks
 * with the channel's W value, and channel requests fill in the exit fields and set the reply flag.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia
{
	internal class JCS : JCh
	{
		private bool requestPty = true;

		private string terminalType = "vt100";

		private int terminalWidth = 80;

		private int terminalHeight = 24;

		private bool optionFlag = false;

		private byte[] terminalModes = Jqf.k;

		private bool closed = false;

		private int exitStatus = 0;

		protected internal long h = 0L;

		private string command = "";

		private string lineEnding = Jqf.f;

		private string exitErrorMessage = "";

		protected internal string K = "";

		protected internal JaJ moy = null;

		public JCS(string name) : base(name)
		{
		}

		/// <summary>
		/// Resets run state for reuse, while the terminal settings and the option flag are left
		/// unchanged.
		/// </summary>
		public override void NK()
		{
			closed = false;
			exitStatus = 0;
			h = (long)0;
			base.R = 0;
			command = "";
			lineEnding = Jqf.f;
			K = "";
			moy = null;
		}

		/// <summary>
		/// Throws InvalidCastException if other is not a JCS; closed and the exit status are not
		/// copied, and the modes array and moy are shared by reference.
		/// </summary>
		public override void IG(JCh other)
		{
			command = ((JCS)other).command;
			lineEnding = ((JCS)other).lineEnding;
			K = ((JCS)other).K;
			moy = ((JCS)other).moy;
			requestPty = ((JCS)other).requestPty;
			terminalType = ((JCS)other).terminalType;
			terminalWidth = ((JCS)other).terminalWidth;
			terminalHeight = ((JCS)other).terminalHeight;
			optionFlag = ((JCS)other).optionFlag;
			terminalModes = ((JCS)other).terminalModes;
		}

		public void j(bool value)
		{
			closed = value;
		}

		public void w(string value)
		{
			lineEnding = value;
		}

		public void L(string value)
		{
			K = value;
		}

		public void n(bool value)
		{
			requestPty = value;
		}

		public void k(string value)
		{
			terminalType = value;
		}

		public void X(int value)
		{
			terminalWidth = value;
		}

		public void M(int value)
		{
			terminalHeight = value;
		}

		public void E(bool value)
		{
			optionFlag = value;
		}

		public void q(byte[] value)
		{
			terminalModes = value;
		}

		public bool R()
		{
			return closed;
		}

		public int L()
		{
			return exitStatus;
		}

		public string t()
		{
			return command;
		}

		public string F()
		{
			return lineEnding;
		}

		public string i()
		{
			return K;
		}

		public bool M()
		{
			return requestPty;
		}

		public string n()
		{
			return terminalType;
		}

		public int u()
		{
			return terminalWidth;
		}

		public int B()
		{
			return terminalHeight;
		}

		public bool H()
		{
			return optionFlag;
		}

		public byte[] k()
		{
			return terminalModes;
		}

		/// <summary>
		/// Appends lineEnding unless JqY.bL accepts the value or the value already ends with it,
		/// compared ordinally; with a newline ending, ls gains a newline, while ls followed by a
		/// newline is stored unchanged.
		/// </summary>
		public void S(string value)
		{
			if (!JqY.bL(value) && !value.EndsWith(lineEnding, StringComparison.Ordinal))
			{
				value = string.Concat(value, lineEnding);
			}
			command = value;
		}

		public void F(byte[] data)
		{
			if (data == null)
			{
				moy = null;
				return;
			}
			moy = new JaB(data);
		}

		public virtual void NI(byte[] data)
		{
			if (base.h != null)
			{
				base.h.w(base.W, this, data);
			}
		}

		public virtual async Task Ny(byte[] data)
		{
			if (base.h != null)
			{
				base.h.n(base.W, this, data);
			}
		}

		/// <summary>
		/// Jq.r must run before base.M, because M sets mou to null.
		/// </summary>
		public override void NI()
		{
			closed = true;
			Jq.r(mou);
			base.M();
		}

		public override async Task NQ(Kf packet)
		{
			byte[] numArray = packet.YW();
			await Ny(numArray);
		}

		public override async Task NK(Kf packet)
		{
			byte[] numArray;
			int num = packet.YD();
			// Only type 1, the SSH stderr stream, is accepted; any other code is reported to the
			// session as error 304.
			if (num != 1)
			{
				base.h.X(base.W, 304, string.Concat("Unexpected channel extended data type: ", num.ToString(), "."));
			}
			else
			{
				numArray = packet.YW();
				NI(numArray);
				numArray = null;
			}
		}

		public override void As(string requestType, Kf packet, bool[] result)
		{
			if (requestType.Equals("exit-status"))
			{
				exitStatus = packet.YD();
			}
			else if (requestType.Equals("exit-signal"))
			{
				// Reads the signal name, the core-dump flag, the message and the language tag in
				// that order, and keeps only the message.
				packet.Yo();
				packet.n();
				exitErrorMessage = packet.UQ("UTF-8");
				packet.Yo();
			}
			else if (base.h.Ji() && requestType.Equals("keepalive@openssh.com"))
			{
				result[0] = false;
				return;
			}
			result[0] = true;
		}
	}
}
