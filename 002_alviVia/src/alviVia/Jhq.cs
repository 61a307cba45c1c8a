/*
 * Receives a transfer-encoded body in pieces, strips chunk framing and optional base64, and hands
 * the result to a processor that may keep unconsumed bytes for the next call. A separate path
 * gathers input in a 64 KiB buffer, runs it through a decompressor and forwards the output to the
 * owner, picking one of two owner callbacks by the data-mode flag. P and B are the synchronous and
 * asynchronous ends of a stream: they flush the chunk parser, pass any buffered input with the
 * completion flag set, and raise error 447 when the processor's q flag is false.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace alviVia {
internal sealed class Jhq : oN {

	// Constructors
	//******************************************************************************
	internal Jhq(JSS owner, string headers, bool dataMode) {
		this.owner = owner;
		this.dataMode = dataMode;
		processor = new rP(this);
		// Lowercasing with the invariant culture lets the base64 check match the header regardless
		// of case.
		headers = headers.ToLower(CultureInfo.InvariantCulture);
		if (headers.Contains("content-transfer-encoding: base64")) {
			base64Decoder = new Jhz();
		}
	}

	//methods
	//******************************************************************************

	public int j(byte[] data, int offset, int count) 
	{
		try {
			// When the chunk parser accepts the bytes, its extracted payload replaces the input; a
			// zero-byte payload ends the call with nothing consumed.
			if (chunkParser.j(data, offset, count))
			{
				data = chunkParser.R();
				offset = chunkParser.i();
				count = chunkParser.H();
				
				if (count == 0) return 0;
				
				// The parser can also turn on base64 decoding later, but only if the headers had
				// not already done so.
				if (base64Decoder == null && chunkParser.D()) {
					base64Decoder = new Jhz();
				}
			}
			
			if (base64Decoder != null) {
				data = base64Decoder.E(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			// Bytes left unconsumed by the previous call go first; for example, 3 leftover bytes
			// plus count 5 make 8 bytes, and if x returns 6 the last 2 are kept.
			byte[] temp = new byte[leftover.Length + count];
			System.Array.Copy(leftover, 0, temp, 0, leftover.Length);
			System.Array.Copy(data, offset, temp, leftover.Length, count);

			int ret = processor.x(temp, 0);
			leftover = new byte[temp.Length - ret];
			System.Array.Copy(temp, ret, leftover, 0, temp.Length - ret);
        
			return ret;
		}
		catch (Exception e) 
		{
			// Code 447 stays distinct so callers can tell missing data from other decompression
			// failures.
			if (e is Jqo && ((Jqo)e).n() == 447) {
                throw new JSN(e, 447, "Missing data.");
            }
			throw new JSN(e, 10501, "Decompression failed.");
		}
	}

	public async Task cK(byte[] data, int offset, int count)
	{
		// Input accumulates until it would reach the buffer size; e.g. 65000 buffered plus 600 new
		// gives 65600, which is merged into a new array and decompressed without the completion
		// flag.
		if (inputLength + count < inputBuffer.Length) {
			Array.Copy(data, offset, inputBuffer, inputLength, count);
			inputLength = inputLength + count;
		} else {
			byte[] dat = new byte[inputLength + count];
			Array.Copy(inputBuffer, 0, dat, 0, inputLength);
			Array.Copy(data, offset, dat, inputLength, count);

			await this.decompressAsync(dat, 0, dat.Length, false);
			inputLength = 0;
		}
	}

	private void decompress(byte[] data, int offset, int count, bool complete) {
		decompressor.t(data, offset, count);

		int len = 0;
		bool sent = false;
		byte[] buffer = new byte[65536];
		while ((len = Jor.o<int>(decompressor.i(buffer, 0, buffer.Length))) > 0)
		{
			sent = true;
			if( this.dataMode )
                owner.As(buffer, 0, len, complete);
            else
      			owner.bJ(buffer, 0, len, complete);
		}
		// With complete set and no output, one empty call still tells the owner the stream ended.
		if (complete && !sent)
		{
			if( this.dataMode )
				owner.As(buffer, 0, 0, true);
			else
				owner.bJ(buffer, 0, 0, true);
		}
	}

	private async Task decompressAsync(byte[] data, int offset, int count, bool complete) {
		await decompressor.F(data, offset, count);

		int len = 0;
		bool sent = false;
		byte[] buffer = new byte[65536];
		while ((len = await decompressor.i(buffer, 0, buffer.Length)) > 0)
		{
			sent = true;
			if( this.dataMode )
				await owner.Ac(buffer, 0, len, complete);
			else
				await owner.bp(buffer, 0, len, complete);
		}
		if (complete && !sent)
		{
			if( this.dataMode )
				await owner.Ac(buffer, 0, 0, true);
			else
				await owner.bp(buffer, 0, 0, true);
		}
	}

	public void P() {
		byte[] data = chunkParser.w();
		if (data != null) j(data, 0, data.Length);
		if (inputLength > 0) {
			decompress(inputBuffer, 0, inputLength, true);
		}
		else if (this.dataMode) {
			owner.As(inputBuffer, 0, 0, true);
		}
		else {
			owner.bJ(inputBuffer, 0, 0, true);
		}
		// Checked only after the final output has been passed to the owner.
		if (!processor.q) {
			throw new JSN(447, "No more data.");
		}
		decompressor.n();
	}

	public async Task B() {
		byte[] data = chunkParser.w();
		if (data != null) j(data, 0, data.Length);
		if (inputLength > 0) {
			await decompressAsync(inputBuffer, 0, inputLength, true);
		}
		else if (this.dataMode) {
			await owner.Ac(inputBuffer, 0, 0, true);
		}
		else {
			await owner.bp(inputBuffer, 0, 0, true);
		}
		if (!processor.q) {
			throw new JSN(447, "No more data.");
		}
		decompressor.n();
	}
	

private rP processor = null;
private byte[] leftover = new byte[0];

private JSS owner = null;
private bool dataMode = false;

private byte[] inputBuffer = new byte[65536];
private int inputLength = 0;

private Jhz base64Decoder = null;
private JSP chunkParser = new JSP();
private JuC decompressor = new JuC();
} // /class
} // /namespace
