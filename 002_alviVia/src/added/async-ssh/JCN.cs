using System.Text;

namespace alviVia {
	/// <summary>
	/// SSH packet helpers of the async engine: S makes an outgoing packet (five bytes kept for the
	/// length and padding length, then the message type), and the packet field tools of the SSH
	/// components: j and Y read a field of a payload as bytes or text, k appends a field, M encodes
	/// a packet as hex and a decodes it. A field type is "s" (string), "i" (uint32), "l" (uint64),
	/// "b" (byte), "f" (boolean) or "m" (mpint); "s:N", "i:N" ... reads the N-th field of the given
	/// types after the message type, counting from 1.
	/// </summary>
	internal static class JCN {
		/// <summary>A new outgoing packet of the given message type.</summary>
		public static Kf S(byte messageType) {
			Kf packet = new Kf();
			packet.C(new byte[5], 0, 5);
			packet.US(messageType);
			return packet;
		}

		/// <summary>A field of a payload (after its message type) as bytes.</summary>
		public static byte[] j(byte[] payload, string field) {
			Kf reader = new Kf(payload);
			reader.F();
			string[] spec = (field ?? "s").Split(':');
			int index = spec.Length > 1 ? int.Parse(spec[1]) : 1;
			byte[] value = JY.bil;
			for (int i = 0; i < index; i++) value = Read(reader, spec[0]);
			return value;
		}

		/// <summary>A field of a payload as text: strings in UTF-8, numbers and booleans as decimal text.</summary>
		public static string Y(byte[] payload, string field) {
			string type = (field ?? "s").Split(':')[0];
			byte[] value = j(payload, field);
			switch (type) {
				case "s":
					return Encoding.UTF8.GetString(value);
				case "f":
					return (value[0] != 0).ToString();
				case "m":
					return new L(value).V(10);
				default:
					long number = 0;
					foreach (byte b in value) number = number << 8 | b;
					return number.ToString();
			}
		}

		/// <summary>The payload with one more field of the given type appended.</summary>
		public static byte[] k(byte[] payload, string type, string value) {
			Kf writer = new Kf();
			writer.UU(payload ?? JY.bil);
			switch (type) {
				case "i":
					writer.Ue(long.Parse(value));
					break;
				case "l":
					writer.UK(long.Parse(value));
					break;
				case "b":
					writer.UC(int.Parse(value));
					break;
				case "f":
					writer.UO(JqY.KQ(value, "true") || value == "1");
					break;
				case "m":
					writer.Ud(new L(value, 10).V());
					break;
				default:
					writer.Ur(value);
					break;
			}
			return writer.k();
		}

		/// <summary>A packet as hex text.</summary>
		public static string M(byte[] packet) {
			return JqY.UI(packet);
		}

		/// <summary>A packet from hex text.</summary>
		public static byte[] a(string text) {
			return JqY.UM(text ?? "");
		}

		private static byte[] Read(Kf reader, string type) {
			switch (type) {
				case "i":
					return reader.UT(4);
				case "l":
					return reader.UT(8);
				case "b":
				case "f":
					return reader.UT(1);
				default:
					return reader.YW();
			}
		}
	}
}
