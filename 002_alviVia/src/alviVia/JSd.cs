/*
 * Wraps a source stream in a signed-data envelope and streams the result without holding the whole
 * content. The constructor encodes the envelope once, with a placeholder digest, to fix the
 * header, which is all bytes before the content. Reads then emit the header, then the source in
 * chunks of up to 65536 bytes, each wrapped as an OCTET STRING. When the source runs dry, it is
 * asked for its digest, the envelope is re-encoded and the new trailer is emitted. The sync and
 * async paths share the position, length and state fields.
 */
namespace alviVia{
using System;
using System.Threading.Tasks;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;
internal sealed class JSd : JaJ
{
	private bool signerOptionA;
	private bool includeCertificates;
	private bool signerOptionB;
	private bool includeChain;
	/// <summary>
	/// Read for content in state 1; once drained, its R() supplies the digest of what passed
	/// through it.
	/// </summary>
	private Jhf source=null;
	private int hashAlgorithm=0;
	private int signerMode=0;
	private string contentType="1.2.840.113549.1.7.1";
	private bool signerOptionC=false;
	private int length=0;
	private byte[] buffer=null;
	private byte[] header=null;
	private byte[] trailer=null;
	private int position=0;
	/// <summary>
	/// 0 sends the header, 1 streams content chunks, 3 is a transient step that builds and queues
	/// the trailer, 4 means finished.
	/// </summary>
	private int state=0;
	private Joi certificates=null;
	private JSC logger=null;
	internal JSd(Jhf input, bool optionA, bool withCertificates, bool withChain, int algorithm, Joi signers, bool optionB, bool optionC, int mode, string type, JSC log) {
		source=input;
		signerOptionA=optionA;
		includeCertificates=withCertificates;
		includeChain=withChain;
		this.hashAlgorithm=algorithm;
		certificates=signers;
		signerOptionB=optionB;
		signerOptionC=optionC;
		signerMode=mode;
		contentType=type;
		logger=log;
		byte[] digest=null;
		// The placeholder is a zero-filled array sized per algorithm code; any other code,
		// including 0, leaves it null.
		if (algorithm==1) {
			digest=new byte[20];
		}
		else if (algorithm==2) {
			digest=new byte[16];
		}
		else if (algorithm==4) {
			digest=new byte[32];
		}
		else if (algorithm==5) {
			digest=new byte[48];
		}
		else if (algorithm==6) {
			digest=new byte[64];
		}
		else if (algorithm==3) {
			digest=new byte[28];
		}
		// This fixes the header before any content is read; the trailer built here is replaced
		// once the real digest is known.
		BuildEnvelope(digest);
	}
	public override int Ql() {
		if (!(position<length)) {
			this.FillBuffer();
			if (length==0) return -1;
		}
		return buffer[position++];
	}
	public override int Wd(byte[] data) {
		return T(data,0,data.Length);
	}
	public override async Task<int> WG(byte[] data)
	{
		return await (this.l(data, 0, data.Length));
	}
	public override int T(byte[] data, int offset, int count) {
		int total=0;
		// One call can span the header, several content chunks and the trailer; it returns less
		// than count, or 0, only at the end.
		while (total<count) {
			if (!(position<length)) {
				this.FillBuffer();
			}
			if (!(length>0)) break;
			int chunk=Math.Min(count-total,length-position);
			Array.Copy(buffer,position,data,offset+total,chunk);
			total+=chunk;
			position+=chunk;
		}
		return total;
	}
	public override async Task<int> l(byte[] data, int offset, int count, System.Threading.CancellationToken cancellationToken)
	{
		int total=0;
		while (total<count) {
			if (!(position<length)) {
				await (this.FillBufferAsync());
			}
			if (!(length>0)) 
			break;
			int chunk=Math.Min(count-total,length-position);
			Array.Copy(buffer,position,data,offset+total,chunk);
			total+=chunk;
			position+=chunk;
		}
		return total;
	}
	public override int Qe() {
		// Sums unread buffered bytes and the source's count, clamped at zero; the trailer is not
		// counted.
		int remaining=length-position+source.Qe();
		return remaining>0?remaining:0;
	}
	public override void QN() {
		source.QN();
	}
	private void FillBuffer() {
		// Resetting length first means a call in state 4 matches no case and leaves the buffer
		// empty, which callers treat as end of stream.
		length=position=0;
		switch (state) {
			case 0:
			{
				buffer=JqY.w(header);
				length=buffer.Length;
				state=1;
			}
			break;
			case 1:
			{
				buffer=new byte[65536];
				// Each source read becomes one OCTET STRING; 6 extra bytes cover the tag, the
				// long-form marker and up to four length bytes.
				length=source.Wd(buffer);
				if (length>0) {
					byte[] chunk=new byte[length+6];
					int headerLength=WriteOctetStringHeader(chunk,length);
					Array.Copy(buffer,0,chunk,headerLength,length);
					buffer=chunk;
					length+=headerLength;
				}
				else {
					// Falling into the state-3 block in this same call sends the trailer right
					// away instead of an empty buffer.
					state=3;
				}
			}
			break;
		}
		if (state==3) {
			byte[] digest=null;
			if (this.hashAlgorithm!=0) digest=source.R();
			BuildEnvelope(digest);
			buffer=JqY.w(this.trailer);
			length=buffer.Length;
			state=4;
			Log(logger,1,"Signing complete","INFO");
		}
	}
	/// <summary>
	/// Mirrors FillBuffer step for step but awaits the source; a change to one needs the same
	/// change in the other.
	/// </summary>
	private async Task FillBufferAsync() {
		length=position=0;
		switch (state) {
			case 0:
			{
				buffer=JqY.w(header);
				length=buffer.Length;
				state=1;
			}
			break;
			case 1:
			{
				buffer=new byte[65536];
				length=await (source.WG(buffer));
				if (length>0) {
					byte[] chunk=new byte[length+6];
					int headerLength=WriteOctetStringHeader(chunk,length);
					Array.Copy(buffer,0,chunk,headerLength,length);
					buffer=chunk;
					length+=headerLength;
				}
				else {
					state=3;
				}
			}
			break;
		}
		if (state==3) {
			byte[] digest=null;
			if (this.hashAlgorithm!=0) digest=source.R();
			BuildEnvelope(digest);
			buffer=JqY.w(this.trailer);
			length=buffer.Length;
			state=4;
			Log(logger,1,"Signing complete","INFO");
		}
	}
	private void BuildEnvelope(byte[] digest)
	{
		// The constructor runs first with header null, so only that build logs the hash algorithm
		// and only the rebuild logs each certificate.
		bool isFinal=header!=null;
		NS encoded=CreateSignedData(null,digest,signerOptionA,includeCertificates,includeChain,this.hashAlgorithm,certificates,signerOptionB,signerOptionC,signerMode,contentType,isFinal,logger);
		header=JqY.S(encoded.Y,0,encoded.I);
		this.trailer=JqY.S(encoded.Y,encoded.I,encoded.Y.Length-encoded.I);
	}
	private static NS CreateSignedData(byte[] content,byte[] digest,bool optionA,bool withCertificates,bool withChain,int algorithm,Joi signers,bool optionB,bool optionC,int mode,string type,bool isFinal,JSC log) {
		rC digestAlgorithm=Jhh.C(algorithm);
		ro signedData=new ro();
		signedData.B.e=1;
		signedData.O.j(digestAlgorithm);
		signedData.A.v.t=type;
		if (content==null) {
			signedData.A.gon.v=new vz();
		}
		else
		{
			signedData.A.gon.v=new Nx(content);
		}
		signedData.A.gon.V(true);
		signedData.P.V(withCertificates);
		if (!isFinal) Log(log,1,"Using signature hash algorithm: "+digestAlgorithm.I.t+" ("+av.i(digestAlgorithm.I.t)+")","SIGN");
		rS certificateSet=new rS();
		// One signer entry per certificate, all using the same digest; certificates join
		// certificateSet only when withCertificates is set.
		for (int index=0; index<signers.Count; index++)
		{
			No certificate=(No)signers[index];
			if (isFinal) Log(log,1,"Signing with certificate \""+Na.YF(certificate.YQ())+"\"","SIGN");
			rt signerId=Jhh.o(certificate);
			if (withCertificates) Jhh.n(certificateSet,certificate,signerId,withChain);
			signedData.e.j(Jhh.t(digest,digestAlgorithm,optionA,signerId,certificate,optionB,optionC,mode,""));
		}
		if (withCertificates) signedData.P=certificateSet;
		JSM.V(log,"SIGN",signedData);
		JSM.C(log,"SIGN",signedData);
		rP contentInfo=new rP();
		contentInfo.v.t="1.2.840.113549.1.7.2";
		contentInfo.gon.v=signedData;
		return contentInfo.t();
	}
	private static int WriteOctetStringHeader(byte[] output,int contentLength) {
		int index=0;
		// Tag 4, then a length: one byte below 128, else 0x80 ORed with the count of length bytes,
		// then those bytes big-endian. For 65536 the loop finds 3 bytes, writing 04 83 01 00 00
		// and returning 5.
		output[index++]=4;
		if (contentLength<128)
		{
			output[index++]=(byte)contentLength;
		}
		else
		{
			int byteCount=0;
			for (int i=0; i<4; i++) if (contentLength>>8*i!=0) byteCount=i+1;
			output[index++]=(byte)(byteCount|0x80);
			for (int i=byteCount; i>0; i--) output[index++]=(byte)((contentLength>>(8*i-8))&0xff);
		}
		return index;
	}
	private static void Log(JSC log,int level,string message,string category) {
		// Writes only with a logger whose yO() is at least level and whose yT() is true.
		if (log!=null&&log.yO()>=level&&log.yT()) {
			log.cv(level,message,category);
		}
	}
}
}
