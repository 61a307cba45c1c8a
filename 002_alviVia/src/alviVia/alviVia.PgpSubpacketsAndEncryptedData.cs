/*
 * Declares eight small JKJ subclasses, each of which only passes a fixed pair of numbers and false
 * to the base n and sets R to 3. It also declares JhJ, a JNK subclass that runs a CFB cipher
 * behind a checked prefix. Decryption starts in j or w: they decrypt up to two blocks with a zero
 * IV, compare two repeated bytes, then rebuild the cipher from the ciphertext. P and u then
 * decrypt a whole in-memory body, while lx/lf, lJ/lp and lh/lZ handle streamed data in block-sized
 * pieces. Encryption starts in L, which builds the prefix, encrypts it into content and rebuilds
 * the cipher the same way; n then encrypts one buffer. The decrypting flag set by these entry
 * points decides whether each streaming step calls S or P, so one of them must run before any
 * streaming step.
 */
namespace alviVia {
internal sealed class JKY : JKJ
{
	
	public JKY() 
	{
		n(16, 3, false);
		this.R = 3;
	}
}
internal sealed class JKq : JKJ
{
	
	public JKq() 
	{
		n(23, 4, false);
		this.R = 3;
	}
}
internal sealed class JKo : JKJ
{
	
	public JKo() 
	{
		n(24, 1, false);
		this.R = 3;
	}
}
internal sealed class JKa : JKJ
{
	
	public JKa() 
	{
		n(25, 5, false);
		this.R = 3;
	}
}
internal sealed class JKv : JKJ
{
	
	public JKv() 
	{
		n(26, 1, false);
		this.R = 3;
	}
}
internal sealed class JKr : JKJ
{
	
	public JKr() 
	{
		n(27, 4, false);
		this.R = 3;
	}
}
internal sealed class JKz : JKJ
{
	
	public JKz() 
	{
		n(28, 1, false);
		this.R = 3;
	}
}
internal sealed class JhP : JKJ
{
	
	public JhP() 
	{
		n(30, 4, false);
		this.R = 3;
	}
}
internal sealed class JhJ : JNK
{
	/// <summary>
	/// Block size in bytes. It stays 0 until j, w or L runs, and every streaming step divides by
	/// it.
	/// </summary>
	private int blockSize = 0;
	/// <summary>
	/// Set to true by j and w and to false by L. Each streaming step uses it to choose between
	/// cipher.S and cipher.P.
	/// </summary>
	private bool decrypting = false;
	/// <summary>
	/// Replaced twice during setup: first with a zero IV to handle the prefix, then with an IV
	/// taken from the prefix ciphertext.
	/// </summary>
	private xe cipher;
	private JoP headerBuffer = new JoP();
	/// <summary>
	/// Bytes read in lx/lf that do not yet fill a whole block wait here until the next call.
	/// </summary>
	private JoP inputBuffer = new JoP();
	/// <summary>
	/// Receives the encrypted prefix in L and the encrypted data in n. lZ(JoP) copies it out and Ns
	/// empties it.
	/// </summary>
	private JoP content = new JoP();
	
	public JhJ() 
	{
		j(9);
	}
	
	public override int lr() 
	{
		return 0;
	}
	
	public void j(byte[] key, int keyLength, int algorithm) 
	{
		try 
		{
			decrypting = true;
			// Jiu.a's result is divided by 8. For a result of 128 this gives 16-byte blocks, an
			// 18-byte header and a 32-byte first read.
			blockSize = (Jiu.a(algorithm) / 8);
			cipher = Jiu.v(algorithm, key, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			
			int headerLength = (blockSize + 2);
			
			int dataLength = (blockSize * 2);
			
			byte[] data = new byte[dataLength];
			
			// When w() is true the first bytes come from the stream through E. Otherwise they are
			// copied from R(), with the length first passed through JU together with i().
			if (this.w()) {
				int read = 0;
				read = this.E(data, dataLength);
				dataLength = Jiu.JU(dataLength, read);
			}
			else {
				dataLength = Jiu.JU(dataLength, this.i());
				Jiu.Y(this.R(), 0, data, 0, dataLength);
			}
			
			// With 16-byte blocks, fewer than 18 bytes cannot hold the prefix and its two check
			// bytes.
			if (dataLength < headerLength) {
				throw new Jqo(130, "Not enough data.");
			}
			
			JoP check = new JoP();
			
			byte[] decrypted = cipher.S(data, 0, dataLength, false);
			check.E(decrypted);
			// With 16-byte blocks, decrypted byte 15 must equal byte 17 and byte 14 must equal
			// byte 16, or the key is rejected.
			if (check.wM(headerLength - 3) != check.wM(headerLength - 1) || !((check.wM(headerLength - 4) == check.wM(headerLength - 2)))) {
				throw new Jqo(130, "The key is invalid.");
			}
			
			// The new IV is built by JqY.S from data at offset 2 over blockSize bytes. In CFB
			// these are the ciphertext bytes just before offset blockSize + 2, so decryption can
			// continue from that offset.
			cipher = Jiu.v(algorithm, key, JqY.S(data, 2, blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			
			headerBuffer.V(data, dataLength);
			headerBuffer.wp(headerLength);
			
			// In stream mode the header buffer is handed to inputBuffer and then reset, so lx/lf
			// continue from those bytes.
			if (this.w()) {
				inputBuffer.wb(headerBuffer);
				headerBuffer.H();
			}
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Async twin of j with the same steps. The stream read is awaited through P instead of E.
	/// </summary>
	public async System.Threading.Tasks.Task w(byte[] key, int keyLength, int algorithm) 
	{
		try 
		{
			decrypting = true;
			blockSize = (Jiu.a(algorithm) / 8);
			cipher = Jiu.v(algorithm, key, new byte[blockSize], true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			
			int headerLength = (blockSize + 2);
			
			int dataLength = (blockSize * 2);
			
			byte[] data = new byte[dataLength];
			
			if (this.w()) {
				int read = 0;
				read = await this.P(data, dataLength);
				dataLength = Jiu.JU(dataLength, read);
			}
			else {
				dataLength = Jiu.JU(dataLength, this.i());
				Jiu.Y(this.R(), 0, data, 0, dataLength);
			}
			
			if (dataLength < headerLength) {
				throw new Jqo(130, "Not enough data.");
			}
			
			JoP check = new JoP();
			
			byte[] decrypted = cipher.S(data, 0, dataLength, false);
			check.E(decrypted);
			if (check.wM(headerLength - 3) != check.wM(headerLength - 1) || !((check.wM(headerLength - 4) == check.wM(headerLength - 2)))) {
				throw new Jqo(130, "The key is invalid.");
			}
			
			cipher = Jiu.v(algorithm, key, JqY.S(data, 2, blockSize), true, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			
			headerBuffer.V(data, dataLength);
			headerBuffer.wp(headerLength);
			
			if (this.w()) {
				inputBuffer.wb(headerBuffer);
				headerBuffer.H();
			}
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Runs j, then decrypts the body of R() after the blockSize + 2 prefix in one call. With
	/// 16-byte blocks and i() of 100, bytes 18 to 99 (82 bytes) go to output, and the prefix itself
	/// is never written out.
	/// </summary>
	public void P(byte[] key, int keyLength, int algorithm, JoP output) 
	{
		try 
		{
			this.j(key, keyLength, algorithm);
			output.E(cipher.S(this.R(), blockSize + 2, this.i() - blockSize - 2, true));
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Async twin of P that awaits w before decrypting the body.
	/// </summary>
	public async System.Threading.Tasks.Task u(byte[] key, int keyLength, int algorithm, JoP output) 
	{
		try 
		{
			await this.w(key, keyLength, algorithm);
			output.E(cipher.S(this.R(), blockSize + 2, this.i() - blockSize - 2, true));
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Builds the prefix: header is given to Jiu.R with blockSize + 2, then its last two bytes are
	/// set to copy the two before them, which is the pattern j checks. Like j, it encrypts with a
	/// zero IV and then rebuilds the cipher from the encrypted bytes at offset 2.
	/// </summary>
	public void L(byte[] key, int keyLength, int algorithm) 
	{
		try 
		{
			decrypting = false;
			blockSize = (Jiu.a(algorithm) / 8);
			
			JoP header = new JoP();
			Jiu.R(header, blockSize+2);
			header.X(header.L() - 1, header.wM(header.L() - 3));
			header.X(header.L() - 2, header.wM(header.L() - 4));
			headerBuffer.wb(header);
			
			cipher = Jiu.v(algorithm, key, new byte[blockSize], false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
			
			content.E(cipher.P(headerBuffer.t(), 0, headerBuffer.L(), true));
			cipher = Jiu.v(algorithm, key, JqY.S(content.t(), 2, blockSize), false, System.Security.Cryptography.CipherMode.CFB, System.Security.Cryptography.PaddingMode.None);
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Runs L, then encrypts dataLength bytes of data with the rebuilt cipher and passes them to
	/// content.w.
	/// </summary>
	public void n(byte[] key, int keyLength, int algorithm, byte[] data, int dataLength) 
	{
		try 
		{
			this.L(key, keyLength, algorithm);
			content.w(cipher.P(data, 0, dataLength, true));
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 130, Jiu.YP(130));
		}
	}
	
	/// <summary>
	/// Each call resets c and base.b to 0 and reads up to 131072 bytes. It then processes what is
	/// buffered, copies the output into base.I and advances base.b.
	/// </summary>
	protected internal override void lx() 
	{
		this.c = 0;
		base.b = 0;
		
		byte[] buffer = new byte[131072];
		// flush is true when Y() is false, or when j() is 0. A flush processes the whole buffered
		// tail, with true as the last argument, instead of waiting for more bytes.
		bool flush = !this.Y();
		int read = 0;
		read = this.E(buffer, 131072);
		
		if (!flush && this.j() == 0) {
			flush = true;
		}
		
		
		if (read > 0) {
			inputBuffer.B(buffer, read);
		}
		
		if (inputBuffer.L() > 0) {
			try 
			{
				// Example with 16-byte blocks and 100 buffered bytes: whole is 96. Without a flush
				// those 96 bytes are processed and 4 stay in inputBuffer for the next call.
				int whole = ((inputBuffer.L() / blockSize) * blockSize);
				JoP result = new JoP();
				// The flush path is taken only when whole stays below 131072 (b is 0 here).
				// Otherwise only whole blocks are processed and the tail waits.
				if (flush && whole + base.b < 131072) {
					if (decrypting) {
						result.E(cipher.S(inputBuffer.t(), 0, inputBuffer.L(), true));
					}
					else {
						result.E(cipher.P(inputBuffer.t(), 0, inputBuffer.L(), true));
					}
					inputBuffer.H();
					Jiu.Y(result.t(), 0, base.I, base.b, result.L());
					base.b = base.b + result.L();
				}
				else {
					if (decrypting) {
						result.E(cipher.S(inputBuffer.t(), 0, whole, false));
					}
					else {
						result.E(cipher.P(inputBuffer.t(), 0, whole, false));
					}
					inputBuffer.wp(whole);
					Jiu.Y(result.t(), 0, base.I, base.b, result.L());
					base.b = base.b + whole;
				}
			}
			catch (System.Exception e_) 
			{
				throw new Jqo(e_, 130, Jiu.YP(130));
			}
		}
	}
	
	/// <summary>
	/// Async twin of lx that awaits the read through P.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task lf() 
	{
		this.c = 0;
		base.b = 0;
		
		byte[] buffer = new byte[131072];
		bool flush = !this.Y();
		int read = 0;
		read = await this.P(buffer, 131072);
		
		if (!flush && this.j() == 0) {
			flush = true;
		}
		
		
		if (read > 0) {
			inputBuffer.B(buffer, read);
		}
		
		if (inputBuffer.L() > 0) {
			try 
			{
				int whole = ((inputBuffer.L() / blockSize) * blockSize);
				JoP result = new JoP();
				if (flush && whole + base.b < 131072) {
					if (decrypting) {
						result.E(cipher.S(inputBuffer.t(), 0, inputBuffer.L(), true));
					}
					else {
						result.E(cipher.P(inputBuffer.t(), 0, inputBuffer.L(), true));
					}
					inputBuffer.H();
					Jiu.Y(result.t(), 0, base.I, base.b, result.L());
					base.b = base.b + result.L();
				}
				else {
					if (decrypting) {
						result.E(cipher.S(inputBuffer.t(), 0, whole, false));
					}
					else {
						result.E(cipher.P(inputBuffer.t(), 0, whole, false));
					}
					inputBuffer.wp(whole);
					Jiu.Y(result.t(), 0, base.I, base.b, result.L());
					base.b = base.b + whole;
				}
			}
			catch (System.Exception e_) 
			{
				throw new Jqo(e_, 130, Jiu.YP(130));
			}
		}
	}
	
	/// <summary>
	/// Clears headerBuffer, then processes only the whole blocks of the first b bytes of base.I and
	/// hands them to j. The remainder is moved to the front, so b = 50 with 16-byte blocks gives 48
	/// bytes out and b = 2.
	/// </summary>
	protected internal override void lJ() 
	{
		if (headerBuffer.L() > 0) {
			headerBuffer.H();
		}
		
		int whole = ((base.b / blockSize) * blockSize);
		if (whole > 0) 
		{
			byte[] processed;
			try 
			{
				if (decrypting) {
					processed = cipher.S(base.I, 0, whole, false);
				}
				else {
					processed = cipher.P(base.I, 0, whole, false);
				}
			}
			catch (System.Exception e_) 
			{
				// Failures in this step are reported with code 123 rather than the setup code 130.
				throw new Jqo(e_, 123, Jiu.YP(123));
			}
			this.j(processed, whole);
		}
		base.b -= whole;
		Jiu.Y(base.I, whole, base.I, 0, base.b);
	}
	
	/// <summary>
	/// Async twin of lJ that awaits D.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task lp() 
	{
		if (headerBuffer.L() > 0) {
			headerBuffer.H();
		}
		
		int whole = ((base.b / blockSize) * blockSize);
		if (whole > 0) 
		{
			byte[] processed;
			try 
			{
				if (decrypting) {
					processed = cipher.S(base.I, 0, whole, false);
				}
				else {
					processed = cipher.P(base.I, 0, whole, false);
				}
			}
			catch (System.Exception e_) 
			{
				throw new Jqo(e_, 123, Jiu.YP(123));
			}
			await this.D(processed, whole);
		}
		base.b -= whole;
		Jiu.Y(base.I, whole, base.I, 0, base.b);
	}
	
	/// <summary>
	/// Processes every remaining byte in base.I with true as the last argument. When b is 0 this is
	/// a call with no bytes, and the result is still passed to j.
	/// </summary>
	protected internal override void lh() 
	{
		JoP result = new JoP();
		try 
		{
			JoP pending = new JoP();
			
			if (base.b > 0) {
				pending.B(base.I, base.b);
			}
			
			if (decrypting) {
				result.E(cipher.S(pending.t(), 0, pending.L(), true));
			}
			else {
				result.E(cipher.P(pending.t(), 0, pending.L(), true));
			}
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 123, Jiu.YP(123));
		}
		this.j(result.t(), result.L());
	}
	
	/// <summary>
	/// Async twin of lh that awaits D.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task lZ() 
	{
		JoP result = new JoP();
		try 
		{
			JoP pending = new JoP();
			
			if (base.b > 0) {
				pending.B(base.I, base.b);
			}
			
			if (decrypting) {
				result.E(cipher.S(pending.t(), 0, pending.L(), true));
			}
			else {
				result.E(cipher.P(pending.t(), 0, pending.L(), true));
			}
		}
		catch (System.Exception e_) 
		{
			throw new Jqo(e_, 123, Jiu.YP(123));
		}
		await this.D(result.t(), result.L());
	}
	
	/// <summary>
	/// Throws code 113 when t() is false and content is empty. Otherwise it appends all of content
	/// to output.
	/// </summary>
	protected internal override void lZ(JoP output) 
	{
		if (!this.t() && !(content.L() > 0)) {
			throw new Jqo(113, Jiu.YP(113));
		}
		
		output.B(content.t(), content.L());
	}
	
	/// <summary>
	/// Empties content, then calls H with content and -1.
	/// </summary>
	protected internal override void Ns() 
	{
		content.H();
		this.H(content, -1);
	}
	
	
	/// <summary>
	/// The return value of base.ToString is discarded, and the text is built through ((JNN)this).b
	/// and returned by F().
	/// </summary>
	public override string ToString() 
	{
		base.ToString();
		((JNN)this).b.j("\r\n\tEncrypted Data: ");
		
		// When w() or t() is true no bytes are dumped, only a placeholder plus j() for w().
		// Otherwise Jiu.i gets R() and i().
		if (this.w() || this.t()) {
			((JNN)this).b.j("[Dynamic Data]");
			if (this.w()) {
				((JNN)this).b.j(", len = ");
				((JNN)this).b.L(this.j());
			}
		}
		else {
			Jiu.i(this.R(), this.i(), ((JNN)this).b);
		}
		return ((JNN)this).b.F();
	}
}
}
