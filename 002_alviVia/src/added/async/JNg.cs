using System;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// GnuPG keybox (pubring.kbx) of the async OpenPGP code, for JNx's keybox layout (a folder with
	/// pubring.kbx and private-keys-v1.d). A keybox is a row of blobs, each "length (4), type (1),
	/// version (1), ...": a first blob (type 1, magic "KBXf") and one OpenPGP blob (type 2) per key,
	/// whose header lists the key and subkey fingerprints and the user ids and points at the key's
	/// transferable-key packets, and which ends with a SHA-1 of the blob. n tells a keybox folder, w
	/// takes the file's bytes, g reads its keys (JNw, decoded by JNw.E) and Y writes the public keys
	/// of a keyring (Jig) as a keybox file.
	/// </summary>
	internal sealed class JNg {
		private JiS monitor;
		private byte[] data;

		public JNg() {
			monitor = null;
			data = new byte[0];
		}

		/// <summary>True when path is a folder holding a keybox (pubring.kbx).</summary>
		public static bool n(string path) {
			if (Jiu.YD(path) || !System.IO.Directory.Exists(path)) return false;
			JoP file = new JoP();
			Jiu.o(path, "pubring.kbx", file);
			return System.IO.File.Exists(file.F());
		}

		/// <summary>Sets the monitor that hears of blobs that cannot be read.</summary>
		public void X(JiS value) {
			monitor = value;
		}

		/// <summary>Takes the bytes of a keybox file.</summary>
		public void w(byte[] value) {
			data = value ?? new byte[0];
		}

		/// <summary>
		/// The keys of the OpenPGP blobs, in file order. A blob that cannot be read is reported to the
		/// monitor (error 117) and skipped; a length that runs past the end stops the reading.
		/// </summary>
		public Joi g() {
			Joi keys = new Joi();
			Joe errors = new Joe();
			int offset = 0;
			while (offset + 6 <= data.Length) {
				int length = Jiu.n(data, offset, 4);
				if (length < 6 || length > data.Length - offset) {
					errors.mI("Invalid keybox blob length at offset " + offset);
					break;
				}
				int type = data[offset + 4];
				if (type == 1) {
					if (length < 12 || data[offset + 8] != 'K' || data[offset + 9] != 'B' || data[offset + 10] != 'X' || data[offset + 11] != 'f') {
						errors.mI("The keybox header blob is not valid.");
					}
				} else if (type == 2) {
					int blockOffset = length >= 16 ? Jiu.n(data, offset + 8, 4) : 0;
					int blockLength = length >= 16 ? Jiu.n(data, offset + 12, 4) : 0;
					if (blockOffset < 16 || blockLength <= 0 || blockOffset + blockLength > length) {
						errors.mI("Invalid OpenPGP keybox blob at offset " + offset);
					} else {
						JNw.E(JqY.S(data, offset + blockOffset, blockLength), blockLength, keys, false, errors);
					}
				}
				offset += length;
			}
			for (int index = 0; monitor != null && index < errors.t(); index++) {
				monitor.FireError(117, errors.mQ(index));
			}
			return keys;
		}

		/// <summary>Writes the public part of each key of keys (Jig) as the keybox file path.</summary>
		public static async Task Y(string path, Joi keys) {
			JoP output = new JoP();
			uint now = (uint)JqY.j();
			// The first blob: length 32, type 1, version 1, no flags, the magic, then the creation and
			// maintenance times among reserved words.
			Jiu.k(output, 32, 4);
			output.S(1);
			output.S(1);
			Jiu.k(output, 0, 2);
			output.j("KBXf");
			Jiu.k(output, 0, 4);
			Jiu.k(output, now, 4);
			Jiu.k(output, now, 4);
			Jiu.k(output, 0, 4);
			Jiu.k(output, 0, 4);
			for (int index = 0; keys != null && index < keys.Count; index++) {
				JNw key = await ((Jig)keys[index]).PublicKeyPartAsync();
				if (key == null || key.w()) continue;
				Blob(key, now, output);
			}
			await Jiu.V(path, output.t(), output.L());
		}

		/// <summary>Appends the OpenPGP blob of key to output.</summary>
		private static void Blob(JNw key, uint now, JoP output) {
			Joi packets = new Joi();
			JNw.a(key, true, packets);
			JoP block = new JoP();
			Joi userIds = new Joi();
			JoP userIdPlaces = new JoP();
			for (int index = 0; index < packets.Count; index++) {
				JNh.i(packets, index, index + 1, block);
				JNN packet = (JNN)packets[index];
				if (packet.D() == 13) {
					// Where the user id's bytes start in the key block, and how many there are.
					Jiu.k(userIdPlaces, block.L() - packet.i(), 4);
					Jiu.k(userIdPlaces, packet.i(), 4);
					userIds.Add(packet);
				}
			}
			Joi subkeys = key.q();
			int keyCount = 1 + subkeys.Count;
			int headerLength = 20 + keyCount * 28 + 2 + 4 + userIds.Count * 12 + 4 + 20;
			int blobLength = headerLength + block.L() + 20;
			JoP blob = new JoP();
			Jiu.k(blob, blobLength, 4);
			blob.S(2);
			blob.S(1);
			Jiu.k(blob, 0, 2);
			Jiu.k(blob, headerLength, 4);
			Jiu.k(blob, block.L(), 4);
			Jiu.k(blob, keyCount, 2);
			Jiu.k(blob, 28, 2);
			for (int index = 0; index < keyCount; index++) {
				JoP print = new JoP();
				if (index == 0) print.w(JqY.UM(key.L())); else ((JNe)subkeys[index - 1]).j(print);
				// The key id is the last 8 bytes of the fingerprint, which starts here.
				int printOffset = blob.L();
				blob.B(print.t(), 20);
				Jiu.k(blob, printOffset + 12, 4);
				Jiu.k(blob, 0, 2);
				Jiu.k(blob, 0, 2);
			}
			Jiu.k(blob, 0, 2);
			Jiu.k(blob, userIds.Count, 2);
			Jiu.k(blob, 12, 2);
			for (int index = 0; index < userIds.Count; index++) {
				Jiu.k(blob, headerLength + Jiu.n(userIdPlaces.t(), index * 8, 4), 4);
				blob.B(userIdPlaces.wI(index * 8 + 4), 4);
				Jiu.k(blob, 0, 2);
				blob.S(0);
				blob.S(0);
			}
			Jiu.k(blob, 0, 2);
			Jiu.k(blob, 4, 2);
			// Owner trust, validity, reserved, recheck time, latest time stamp, creation time and the
			// size of the reserved space.
			blob.S(0);
			blob.S(0);
			Jiu.k(blob, 0, 2);
			Jiu.k(blob, 0, 4);
			Jiu.k(blob, 0, 4);
			Jiu.k(blob, now, 4);
			Jiu.k(blob, 0, 4);
			blob.B(block.t(), block.L());
			xe hash = Jiu.P(2);
			Jiu.t(hash, blob.t(), blob.L());
			Jiu.L(hash, blob);
			output.B(blob.t(), blob.L());
		}
	}
}
