/*
 * Checks that erd, reading a BSi over bzip2 data written by BouncyCastle at its smallest block
 * size, gives back all 250,000 bytes one per vW call after S, with -1 at the end, and that
 * flipping one bit mid-stream ends in an ewr.
 */
using System;
using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;
using Xunit;

namespace alviVia.Tests {
	/// <summary>The sync engine's bzip2 decoder erd reads what a bzip2 compressor wrote, across blocks.</summary>
	public class SyncBzip2Tests {
		[Fact]
		public void Bzip2DataIsDecoded() {
			byte[] data = new byte[250000];
			Random random = new Random(18);
			// Every seventh byte is random, seeded so each run sees the same input.
			for (int i = 0; i < data.Length; i++) data[i] = (byte)(i % 7 == 0 ? random.Next(256) : 'a' + (i / 1000) % 26);
			MemoryStream packed = new MemoryStream();
			using (CBZip2OutputStream bzip = new CBZip2OutputStream(packed, 1)) bzip.Write(data, 0, data.Length);
			erd decoder = new erd(new BSi(new MemoryStream(packed.ToArray())));
			decoder.S();
			MemoryStream output = new MemoryStream();
			int value;
			while ((value = decoder.vW()) != -1) output.WriteByte((byte)value);
			Assert.Equal(data, output.ToArray());

			byte[] broken = packed.ToArray();
			broken[broken.Length / 2] ^= 0x10;
			erd bad = new erd(new BSi(new MemoryStream(broken)));
			Assert.Throws<ewr>(() => { bad.S(); while (bad.vW() != -1) { } });
		}
	}
}
