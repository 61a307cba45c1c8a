/*
 * Short-named members for five partial classes, each forwarding its arguments unchanged to one
 * descriptively named member and returning that member's result, so nothing here holds state or
 * logic of its own. Bte collects values and bytes and then yields its array and payload length.
 * BtB, BtM and Btd fill themselves from a byte array at an offset, and these and Btw write
 * themselves into a Bte. Because one short name often serves two unrelated members, the compiler
 * picks the target by argument count and types, so changing a parameter type here can silently
 * redirect an existing call.
 */
namespace alviVia {
	// The sync OFTP engines (SyncOftpClientEngine, BtJ) call the packet and command classes of alviVia.OftpPackets.cs by
	// these names; each hands on to the member written there.

	internal sealed partial class Bte {
		public void fs(string value) { WriteString(value); }
		/// <summary>
		/// Takes an int and reaches WriteByte, while fb takes a byte and reaches AppendByte; the
		/// two go to different members.
		/// </summary>
		public void fc(int value) { WriteByte(value); }
		public void fb(byte value) { AppendByte(value); }
		public void xZ(byte[] data) { WriteBytes(data); }
		/// <summary>
		/// Instance overload that writes count bytes of data from offset; the static j below shares
		/// the name but reaches CombineBytes instead.
		/// </summary>
		public void j(byte[] data, int offset, int count) { WriteBytes(data, offset, count); }
		public void F(string value, int size, string fieldName) { WriteAlpha(value, size, fieldName); }
		public void w(long value, int size, string fieldName) { WriteNumeric(value, size, fieldName); }
		public void o() { WriteStreamHeader(); }
		public byte[] B() { return ToArray(); }
		public int Y() { return GetPayloadLength(); }
		/// <summary>
		/// Static, so it is called on the type rather than on a packet being built.
		/// </summary>
		public static int j(byte high, byte low) { return CombineBytes(high, low); }
	}

	internal sealed partial class BtB {
		public void E() { Reset(); }
		public string P() { return GetFileName(); }
		public void P(string value) { SetFileName(value); }
		/// <summary>
		/// u with an edz sets the file date and time, but u(int) further down sets the security
		/// level. n(string, int) reaches the same setter with a string timestamp, while n() returns
		/// the cipher suite.
		/// </summary>
		public void u(edz timestamp, int version) { SetFileDateTime(timestamp, version); }
		public void n(string timestamp, int version) { SetFileDateTime(timestamp, version); }
		public string j() { return GetFileDate(); }
		public string D() { return GetFileTime(); }
		public string a(string format) { return FormatFileDate(format); }
		public void B(string value) { SetOriginator(value); }
		public string S() { return GetOriginator(); }
		public void M(string value) { SetDestination(value); }
		public string M() { return GetDestination(); }
		public void t(int value) { SetFileFormat(value); }
		public int g() { return GetFileFormat(); }
		public void L(int value) { SetMaxRecordSize(value); }
		public int B() { return GetMaxRecordSize(); }
		public void i(int value) { SetFileSize(value); }
		public void S(int value) { SetOriginalFileSize(value); }
		public void C(int value) { SetRestartPosition(value); }
		public int X() { return GetRestartPosition(); }
		public void u(int value) { SetSecurityLevel(value); }
		public int L() { return GetSecurityLevel(); }
		public void Y(int value) { SetCipherSuite(value); }
		public int n() { return GetCipherSuite(); }
		public void q(int value) { SetCompression(value); }
		public int EW() { return GetCompression(); }
		public void o(int value) { SetEnvelopingFormat(value); }
		public void g(string value) { SetSignedEerpRequest(value); }
		public string H() { return GetSignedEerpRequest(); }
		public void w(string value) { SetDescription(value); }
		public string V() { return GetDescription(); }
		public string i() { return GetFileHashString(); }
		public void Ey() { BeginHash(); }
		public void JP(byte[] data) { UpdateHash(data); }
		public void EP() { FinishHash(); }
		public bool Ej() { return IsSpecialFile(); }
		public int Ec() { return GetSpecialFileCode(); }
		public string z(string template) { return ExpandMacros(template); }
		/// <summary>
		/// Parse reads the record from data starting at offset, with version passed through; X is
		/// the matching write into a Bte.
		/// </summary>
		public void QK(byte[] data, int offset, int version) { Parse(data, offset, version); }
		public void X(Bte packet, int version) { Write(packet, version); }
	}

	internal sealed partial class BtM {
		public string o() { return GetCode(); }
		public void g(string value) { SetCode(value); }
		public string V() { return GetPassword(); }
		public void L(string value) { SetPassword(value); }
		/// <summary>
		/// g() returns the secure-authentication flag while g(string) sets the code; likewise t()
		/// returns the credit but t(bool) sets the secure-authentication flag.
		/// </summary>
		public bool g() { return GetSecureAuthentication(); }
		public void t(bool value) { SetSecureAuthentication(value); }
		public int t() { return GetCredit(); }
		public void E(int value) { SetCredit(value); }
		public int q() { return GetVersion(); }
		public void C(int value) { SetVersion(value); }
		public string j() { return GetRestart(); }
		public void H(string value) { SetRestart(value); }
		public int F() { return GetSendReceive(); }
		public void M(int value) { SetSendReceive(value); }
		public int P() { return GetBufferSize(); }
		public void w(int value) { SetBufferSize(value); }
		public bool BB() { return CanReceive(); }
		public void B(byte[] data, int offset) { Parse(data, offset); }
		public void D(Bte packet) { Write(packet); }
	}

	internal sealed partial class Btw {
		/// <summary>
		/// n() resets and n(int) sets the reason code, so the argument count alone decides which
		/// runs.
		/// </summary>
		public void n() { Reset(); }
		public void n(int value) { SetReasonCode(value); }
		public void i(string value) { SetReasonText(value); }
		public void k(Bte packet, int version) { Write(packet, version); }
	}

	internal sealed partial class Btd {
		public string g() { return GetFileName(); }
		public void g(string value) { SetFileName(value); }
		public string k(string format) { return FormatFileDate(format); }
		public void L(string timestamp, int version) { SetFileDateTime(timestamp, version); }
		public string P() { return GetDestination(); }
		public void R(string value) { SetDestination(value); }
		public string j() { return GetOriginator(); }
		public void q(string value) { SetOriginator(value); }
		public string C() { return GetCreator(); }
		public void S(string value) { SetCreator(value); }
		public int B() { return GetReasonCode(); }
		public void u(int value) { SetReasonCode(value); }
		/// <summary>
		/// Reaches SetReasonCodeIfUnset rather than SetReasonCode, which u uses; a(string) likewise
		/// reaches SetReasonTextIfEmpty rather than SetReasonText, which i uses.
		/// </summary>
		public void n(int value) { SetReasonCodeIfUnset(value); }
		public string a() { return GetReasonText(); }
		public void i(string value) { SetReasonText(value); }
		public void a(string value) { SetReasonTextIfEmpty(value); }
		public string R() { return GetFileHashString(); }
		/// <summary>
		/// M() returns the hash as bytes, while R() returns it as a string and C(string) sets it
		/// from a string.
		/// </summary>
		public byte[] M() { return GetFileHash(); }
		public void C(string value) { SetFileHash(value); }
		public string V() { return GetSignatureString(); }
		public byte[] n() { return GetSignature(); }
		public void o(string value) { SetSignature(value); }
		public bool k() { return GetSignCreator(); }
		public void F(bool value) { SetSignCreator(value); }
		public void L(BtB start) { CopyFrom(start); }
		/// <summary>
		/// j reaches ParseEerp and Y reaches ParseNerp with the same arguments, so the caller's
		/// choice of name alone selects the layout read.
		/// </summary>
		public void j(byte[] data, int offset, int version) { ParseEerp(data, offset, version); }
		public void Y(byte[] data, int offset, int version) { ParseNerp(data, offset, version); }
		/// <summary>
		/// M and a take identical arguments but reach WriteEerp and WriteNerp respectively;
		/// certificate, owner and keepSignature pass through untouched.
		/// </summary>
		public void M(Bte packet, int version, etP certificate, object owner, bool keepSignature) { WriteEerp(packet, version, certificate, owner, keepSignature); }
		public void a(Bte packet, int version, etP certificate, object owner, bool keepSignature) { WriteNerp(packet, version, certificate, owner, keepSignature); }
	}
}
