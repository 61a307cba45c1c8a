/*
 * Encodes bytes from a wrapped stream as quoted-printable into a 16384-byte buffer that reads
 * drain. FillBuffer builds one line at a time and passes it to FlushLine, which splits lines over
 * 76 bytes with a soft break. A CR LF in the source becomes a hard line break.
 */
namespace alviVia{
using System;
using System.Threading.Tasks;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;
internal sealed class JSt : JaJ
{
	private static byte[] hexDigits={
		48,
		49,
		50,
		51,
		52,
		53,
		54,
		55,
		56,
		57,
		65,
		66,
		67,
		68,
		69,
		70,
	};
	private byte[] output=new byte[16384];
	private int position=0;
	private int available=0;
	/// <summary>
	/// A byte already read when FillBuffer stopped for space, used first on the next fill; -1 means
	/// none.
	/// </summary>
	private int pending=-1;
	private byte[] line=new byte[128];
	private int lineLength=0;
	private JaJ source=null;
	public JSt(JaJ input) {
		this.source=input;
	}
	public override int T(byte[] buffer, int offset, int count) {
		// Returns -1, not 0, at end of data.
		if (available==0) {
			position=0;
			this.FillBuffer();
			if (available==0) return -1;
		}
		int copied=available>count?count:available;
		Array.Copy(this.output,position,buffer,offset,copied);
		position+=copied;
		available-=copied;
		return copied;
	}
	public override async Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken cancellationToken)
	{
		if (available==0) {
			position=0;
			this.FillBuffer();
			if (available==0) return -1;
		}
		int copied=available>count?count:available;
		Array.Copy(this.output,position,buffer,offset,copied);
		position+=copied;
		available-=copied;
		return copied;
	}
	public override int Wd(byte[] buffer) {
		return T(buffer,0,buffer.Length);
	}
	public override async Task<int> WG(byte[] buffer)
	{
		return await (this.l(buffer, 0, buffer.Length));
	}
	public override int Ql() {
		if (available==0) {
			position=0;
			this.FillBuffer();
			if (available==0) return -1;
		}
		available--;
		return this.output[position++]&0xFF;
	}
	public override void QN() {
		this.source.QN();
	}
	private void FlushLine() {
		int breakAt=75;
		if (lineLength>76)
		{
			// Breaks at 75, or at the first '=' from index 73 on, so no escape is split; the rest
			// moves to the front of line.
			for (int index=73; index<lineLength-2; index++) {
				if (line[index]==61)
				{
					breakAt=index;
					break;
				}
			}
			Array.Copy(line,0,this.output,available,breakAt);
			available+=breakAt;
			lineLength-=breakAt;
			this.output[available++]=61;
			Array.Copy(line,breakAt,line,0,lineLength);
		}
		else if (lineLength>0)
		{
			Array.Copy(line,0,this.output,available,lineLength);
			available+=lineLength;
			lineLength=0;
			byte last=this.output[available-1];
			// A trailing space or tab before a hard break becomes '=' and its two hex digits.
			if (last==32 || last==9)
			{
				this.output[available-1]=61;
				this.output[available++]=hexDigits[last>>4&15];
				this.output[available++]=hexDigits[last&15];
			}
		}
		this.output[available++]=13;
		this.output[available++]=10;
	}
	private void FillBuffer() {
		int current=-1;
		int next=-1;
		if (pending==-1) {
			current=this.source.Ql();
		}
		else
		{
			current=pending;
			pending=-1;
		}
		while (!(current==-1)) {
			if (current==13) {
				if ((next=this.source.Ql())==10) {
					this.FlushLine();
					next=-1;
					current=this.source.Ql();
					// Stopping above 16284 leaves 100 bytes, room for one more flushed line and
					// its CR LF.
					if (available>16284) {
						pending=current;
						break;
					}
					continue;
				}
			}
			// Printable bytes other than '=', plus tab, pass through; all others, including a CR
			// not followed by LF, become three-byte escapes.
			if (current>=32 && current<=60 || current>=62 && current<=126 || current==9) {
				line[lineLength++]=(byte)current;
			}
			else {
				line[lineLength++]=61;
				line[lineLength++]=hexDigits[current>>4&15];
				line[lineLength++]=hexDigits[current&15];
			}
			if (lineLength>76) {
				this.FlushLine();
			}
			if (next==-1) {
				current=this.source.Ql();
			}
			else {
				current=next;
				next=-1;
			}
			if (available>16284) {
				pending=current;
				break;
			}
		}
		// At the source's end the last line goes out with no CR LF.
		if (pending==-1 && lineLength>0) {
			Array.Copy(line,0,this.output,available,lineLength);
			available+=lineLength;
			lineLength=0;
		}
	}
}
}
