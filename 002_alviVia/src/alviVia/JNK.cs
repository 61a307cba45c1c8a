using System;
using System.Threading.Tasks;


namespace alviVia{
	internal abstract class JNK:JNN,JiK,Jih{

		/// <summary>
		/// Bytes left in the current stream or chunk. A value of -1 means unlimited, and 0 with
		/// chunking on means a chunk header must be read.
		/// </summary>
		private int length;
		private bool chunked;
		private JiK source;
		private bool firstWrite=true;
		private Jih target;

		/// <summary>
		/// Read cursor into I, while b counts the valid bytes in I, so c &gt;= b means the buffer
		/// is drained. Writers also use b as their fill position.
		/// </summary>
		protected internal int c;
		protected internal int b;

		public abstract int lr();
		protected internal abstract void lx();
		protected internal abstract Task lf();
		protected internal abstract void lJ();
		protected internal abstract Task lp();

		protected internal byte[] I=new byte[131072];
		private JoP outputBuffer=new JoP();// for chunking

		public JNK() {
			length=0;
			chunked=false;
			source=null;
			firstWrite=true;
			target=null;
			c=0;
			b=0;
			outputBuffer.H();
		}

		public override bool Nc() {
			return true;
		}

		/// <summary>
		/// Sets the length, in bytes, to forward. A negative value results in no limiting of forwarded bytes.
		/// </summary>
		public void R(int value) {
			// Any negative value is stored as -1, so R(-7) makes j() return -1.
			if (value < 0) value=-1;
			length=value;
		}
		/// <summary>
		/// Sets whether forward chunks are enabled.
		/// </summary>
		public void i(bool value) { 
			chunked=value;
		}
		/// <summary>
		/// Sets the source of the forward progress stream.
		/// </summary>
		public void H(JiK value) {
			source=value;
		}
		/// <summary>
		/// Set the target of the forward progress stream.
		/// </summary>
		public void D(Jih value) {
			target=value;
		}
		
		protected internal int j() {
			return length;
		}
		
		protected internal bool Y() {
			return chunked;
		}
		
		protected internal bool w() {	
			return source != null;
 		}
		
		protected internal bool t() {
			return target != null;
		}

		public int lO() {
			return 1;
		}

		/// <summary>
		/// Returns the next byte, or -1 if the connection closes.
		/// </summary>
		public int lv() {
			int ret=-1;
			if (c >= b) {
				lx(); // put in buffer, increment b
				if (b == 0) return ret;
			} 
			// The mask keeps results in 0..255, so a 0xFF byte cannot be mistaken for the -1 end
			// marker.
			ret = I[c++] & 0xff;
			return ret;
		}

		/// <summary>
		/// Returns the next byte, or -1 if the connection closes.
		/// </summary>
		public async Task<int> lU() {
			int ret=-1;
			if (c >= b) {
				await lf();
				if (b == 0) return ret;
			}
			ret = I[c++] & 0xff;
			return ret;
		}

		public int Wf(byte[] s, int MaxLength) {
			// The first byte goes through lv, so an already closed stream returns -1. Later
			// refills that yield nothing just return the count read so far.
			int i = lv();
			if (i == -1) return i;
			s[0] = (byte)i;
			i = 1;

			int resr = 0;
			int avail1 = MaxLength - 1;
			while (avail1 > 0) {
				if (c >= b) {
					lx();
					if (b == 0) return i;
				}

				// Copies the smaller of the room left and the bytes buffered. For example, with
				// MaxLength 10 and 4 bytes buffered after the first byte, 4 are copied and 5 are
				// still wanted.
				resr = avail1 < (b - c) ? avail1 : (b - c);
				Jiu.Y(I, c, s, i, resr); 
				avail1 -= resr;
				c += resr;
				i += resr;
			}

			return i;
		}

		public async Task<int> WJ(byte[] s, int MaxLength) {
			int i = await lU();
			if (i == -1) return i;
			s[0]=(byte)i;
			i=1;

			int resr = 0;
			int avail1 = MaxLength - 1;

			while (avail1  > 0) {
				if (c >= b) {
					await lf();
					if (b == 0) return i;
				}

				resr = avail1 < (b - c) ? avail1 : (b - c); 
				Jiu.Y(I, c, s, i, resr); 
				avail1 -= resr; 
				c += resr; 
				i += resr;
			}		

			return i;
		}

		/// <summary>
		/// Clears the peek buffer.
		/// </summary>
		public void u() {
			c=0;
		}

		public void Wp(byte[] s,int count) { 
			int m = 0;
			while (count > 0) {
				// A full buffer is flushed first, and the loop only advances if that flush lowers
				// b.
				if (b >= 131072) {
					ld();
				}
				int resr = Jiu.JU(count, 131072 - b);
				Jiu.Y(s, m, I, b, resr);
				b += resr;
				m += resr;
				count -= resr;
			}
		}

		public async Task Wh(byte[] s,int count) {  
			int m = 0;
			while (count > 0) {
				if (b >= 131072) {
					await lG();
				}
				int resr = Jiu.JU(count, 131072 - b);
				Jiu.Y(s, m, I, b, resr); 
				b += resr; 
				m += resr; 
				count -= resr;
			}
		}

		public void lr(int l) {
			if (b >= 131072) { 
				ld();
			} 
			I[b++] = (byte)(l & 0xff); 
		}

		public async Task lx(int l) {   
			if (b >= 131072) {
				await lG();
			}
			I[b++] = (byte)(l & 0xff);
		}

		/// <summary>
		/// Requires a target set through D(Jih), because it is flushed right after lJ.
		/// </summary>
		public void ld() {  
			lJ();
			target.ld();
		}

		public async Task lG() {
			await lp();  
			await target.lG();
		}

		public void ld(bool recursive) {
			ld();
			lh();
			// Leftover data goes out as a final block: a header from JNN.M with the byte count and
			// false, then the bytes themselves.
			if (outputBuffer.L() > 0) {
				JoP ob5 = new JoP();
				JNN.M(ob5, outputBuffer.L(), false); 
				target.Wp(ob5.t(), ob5.L()); 
				target.Wp(outputBuffer.t(), outputBuffer.L());
				outputBuffer.H();
			}
			if (recursive) {
				target.ld(recursive);
			}
		}

		public async Task lG(bool recursive) {
			await lG();
			await lZ();
			if (outputBuffer.L() > 0) {
				JoP ob5 = new JoP();
				JNN.M(ob5, outputBuffer.L(), false); 
				await target.Wh(ob5.t(), ob5.L()); 
				await target.Wh(outputBuffer.t(), outputBuffer.L());
				outputBuffer.H();
			}
			if (recursive) {
				await target.lG(recursive);
			}
		}

		protected internal int E(byte[] s, int MaxLength) {
			int m = -1;
			if (source == null) throw new Jqo(105, Jiu.YP(105));
			// Reads chunk headers for as long as chunking stays on and the limit is 0.
			while (Y() && j() == 0) {
				readChunkHeader();
			}
			if (j() >= 0) {
				// Clamps the request to the bytes left, so MaxLength 100 with 30 left reads at
				// most 30.
				MaxLength = Jiu.JU(MaxLength, j());
			}
			if (MaxLength <= 0) return m;
			m = source.Wf(s, MaxLength);
			if (m < 0) {
				return m; 
			}
			// Counts the limit down, and reaching exactly 0 reads the next chunk header at once.
			if (j() >= 0) {
				R(j() - m);
				if (j() == 0) {
					readChunkHeader();
				}
			}
			return m;
		}

		protected internal async Task<int> P(byte[] s, int MaxLength) {
			int m = -1;
			if (source == null) throw new Jqo(105, Jiu.YP(105));
			while (Y() && j() == 0) {
				await readChunkHeaderAsync();
			}
			if (j() >= 0) {
				MaxLength = Jiu.JU(MaxLength, j());
			}
			if (MaxLength <= 0) return m;
			m = await source.WJ(s, MaxLength);
			if (m < 0) {
				return m;
			}
			if (j() >= 0) {
				R(j() - m);
				if (j() == 0) {
					await readChunkHeaderAsync();
				}
			}
			return m;
		}

		protected internal virtual void lh() {
		}
		
		protected internal virtual async Task lZ() {
		}

		protected internal void j(byte[] i,int i1) {
			// Only on the first call, the prelude goes out directly, and the bytes from R() and
			// base.i() are then either buffered or sent on.
			if (firstWrite) {
				JoP ob = new JoP();
				putPreludeAndChunk(ob);
				target.Wp(ob.t(), ob.L());
				outputBuffer.H();
				if (base.H()) {
					outputBuffer.B(R(), base.i());
				} else {
					target.Wp(R(), base.i());
				}
				firstWrite=false;
			}
			if (base.H()) {
				outputBuffer.B(i, i1);
				// Each pass emits one block: a header from JNN.M with 131072 and true, then 131072
				// bytes, which wp then drops. For example, 300000 held bytes give two blocks and
				// leave 37856.
				while (outputBuffer.L() > 131072) {
					JoP ob2 = new JoP();
					JNN.M(ob2, 131072, true);
					target.Wp(ob2.t(), ob2.L());
					target.Wp(outputBuffer.t(), 131072);
					outputBuffer.wp(131072);
				}
			}
			else {
				target.Wp(i, i1);
			}
		}

		protected internal async Task D(byte[] i,int i1) {
			if (firstWrite) {
				JoP ob = new JoP();
				putPreludeAndChunk(ob);
				await target.Wh(ob.t(), ob.L());
				outputBuffer.H();
				if (base.H()) {
					outputBuffer.B(R(), base.i());
				} else {
					await target.Wh(R(), base.i());
				}
				firstWrite=false;
			}
			if (base.H()) { 			
				outputBuffer.B(i, i1); 
				while (outputBuffer.L() > 131072) {
					JoP ob2=new JoP();
					JNN.M(ob2,131072, true);
					await target.Wh(ob2.t(), ob2.L());	
					await target.Wh(outputBuffer.t(), 131072);
					outputBuffer.wp(131072);
				}
			} else { 
				await target.Wh(i, i1);
			}
		}

		private void readChunkHeader() {
			// Does nothing unless base.H() holds, chunking is on and a source is set.
			if (!(base.H() && Y()) || !w()) return;
			byte[] chunkBuffer=new byte[5];
			int i = 0;
			//Read to first CRLF, parse.
			i = source.lv();
			if (i < 0) throw new Jqo(105, Jiu.YP(105));
			chunkBuffer[0]=(byte)i;
			// JNN.S with true uses the first byte to give how many more header bytes follow, and
			// chunkBuffer has room for four of them.
			int chunkTotal = JNN.S(chunkBuffer, base.H(), true);
			int j;
			for (int k=0;k<chunkTotal;k++) {
				i = source.lv();
				if (i < 0) throw new Jqo(105, Jiu.YP(105));
				chunkBuffer[k+1]=(byte)i;
			}
			// The full header sets the new limit, and JNN.M of the first byte decides whether
			// chunking continues.
			j = JNN.S(chunkBuffer, base.H(), false);//final check for 0
			R(j);
			this.i(JNN.M(chunkBuffer[0]));
		}

		private async Task readChunkHeaderAsync() {
			if (!(base.H() && Y()) || !w()) return;
			byte[] chunkBuffer=new byte[5];
			int i = 0;
			//Read to first CRLF, parse.
			i = await source.lU();
			if (i < 0) throw new Jqo(105, Jiu.YP(105));
			chunkBuffer[0]=(byte)i;
			int chunkTotal = JNN.S(chunkBuffer, base.H(), true);
			int j;
			for (int k=0;k<chunkTotal;k++) {
				i = await source.lU();
				if (i < 0) throw new Jqo(105, Jiu.YP(105));
				chunkBuffer[k+1]=(byte)i;
			}
			j = JNN.S(chunkBuffer, base.H(), false);//final check for 0
			R(j);
			this.i(JNN.M(chunkBuffer[0]));
		}

		/// <summary>
		/// Sets the top bit. When base.H() holds it adds 0x40 and the low six bits of D(), so a D()
		/// of 5 gives 0xC5. Otherwise it adds the low four bits of D() shifted left by two, plus 3,
		/// so 5 gives 0x97.
		/// </summary>
		private void putPreludeAndChunk(JoP A) {
			int i = 0x80;
			if (base.H()) {
				i |= 0x40;
				i |= (D() & 0x3f);
				A.S((byte)(i & 0xff)); 
			} else {
				i |= ((D() & 0x0f) << 2);
				i |= 3;
				A.S((byte)(i & 0xff));
			}
		}
	}
}
