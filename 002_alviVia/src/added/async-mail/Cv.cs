using System;

namespace alviVia {
	/// <summary>
	/// One recipient of a mail message (the public MessageRecipient): its display name,
	/// address (i), the options sent with RCPT TO (B) and its type (V: 0 To, 1 Cc, 2 Bcc).
	/// </summary>
	internal sealed class Cv : ICloneable {
		private string name;
		private string address;
		private string options;
		private int type;

		public Cv() : this("", "", "", 0) {
		}

		public Cv(string name, string address, string options, int type) {
			this.name = name ?? "";
			this.address = address ?? "";
			this.options = options ?? "";
			this.type = type;
		}

		/// <summary>The address.</summary>
		public string i() {
			return address;
		}

		/// <summary>The options sent with RCPT TO.</summary>
		public string B() {
			return options;
		}

		/// <summary>The type: 0 To, 1 Cc, 2 Bcc.</summary>
		public int V() {
			return type;
		}

		/// <summary>The recipient as a header lists it: "name &lt;address&gt;", or the address alone.</summary>
		public override string ToString() {
			return name.Length > 0 ? name + " <" + address + ">" : address;
		}

		public object Clone() {
			return MemberwiseClone();
		}
	}
}
