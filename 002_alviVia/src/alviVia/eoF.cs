/*
 * Serves a header block followed by the bytes of an inner BSi stream, and hashes every byte served
 * with the MIC algorithm picked by number. The constructor normalizes and hashes the headers and
 * puts them at the front of the buffer. Each Fill then hashes the next chunk it reads. When the
 * inner stream runs dry, Finish closes the hash once and, if g set a directory, writes an XML
 * record holding H's text, so g must be called before the stream is read to its end.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;

namespace alviVia
{
    internal sealed class eof : BSi
    {
        /// <summary>
        /// Headers are made to end in a blank line: "A: b\r\n" gains "\r\n", "A: b" gains
        /// "\r\n\r\n", and an empty string stays empty. They are hashed before any body byte and
        /// are read first, since count starts at their length.
        /// </summary>
        public eof(BSi source, string headers, int micAlgorithm) { inner = source; this.micAlgorithm = micAlgorithm; InitDigest(); if ((headers.Length > 0 && !headers.EndsWith("\r\n\r\n", StringComparison.Ordinal))) { if (headers.EndsWith("\r\n", StringComparison.Ordinal)) { headers += "\r\n"; } else { headers += "\r\n\r\n"; } } byte[] headerBytes = ewa.BU(headers); DigestBytes(headerBytes); Bhu.k(headerBytes, 0, this.buffer, 0, headerBytes.Length); count = headerBytes.Length; }
        public void g(string directory, string options, string fileName, string data) { verificationDirectory = directory; mdnOptions = options; verificationFileName = fileName; customData = data; }
        public byte[] t() { return digest; }
        public byte[] i() { return digest == null ? null : ewa.C(digest, false); }
        /// <summary>
        /// Refills only once buffered bytes are used up; -1 comes when a refill yields nothing,
        /// which is also when Finish runs.
        /// </summary>
        public override int vW() { if(!(position < count)) { Fill(); } if(!(count>0)) return -1; else return this.buffer[position++] & 255; }
        public override int TJ(byte[] data) { return Af(data, 0, data.Length); }
        /// <summary>
        /// The first byte goes through vW so -1 is returned only when nothing is left; later
        /// refills that give no data end the loop with a partial count.
        /// </summary>
        public override int Af(byte[] data, int offset, int length) {int first = vW(); if(first == -1) { return -1; } else { data[offset] = (byte)first; int read = 1; while(read < length) { if(!(position < count)) { Fill(); } if(!(count > 0)) { break; } int chunk = System.Math.Min(length - read, count - position); ewz.X(buffer, position, data, offset + read, chunk); read += chunk; position += chunk; } return read;} }
        public override int vA() {return inner.vA(); }
        public override void vQ() { inner.vQ(); }
        private void Fill() { count = inner.Af(buffer, 0, buffer.Length); position = 0; if(count <= 0) { Finish(); } else { DigestRange(buffer, 0, count); } }
        /// <summary>
        /// Code 1 is sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384 and 6 sha-512. md5 is skipped
        /// when ewY.vdr is set, and other codes leave hash null, so digest stays null and H returns
        /// "".
        /// </summary>
        private void InitDigest() { try { if (micAlgorithm == 2 && !ewY.vdr) { hash = new eiC("md5"); } if(micAlgorithm == 1) {hash = new eiC("sha1"); } if(micAlgorithm == 4) {hash = new eiC("sha-256"); } if(micAlgorithm == 5) { hash = new eiC("sha-384"); } if (micAlgorithm == 6) { hash = new eiC("sha-512"); } if(micAlgorithm == 3) { hash = new eiC("sha-224"); } if(hash!= null){ hash.k(); } }  catch (Exception ex) { throw new ewr(10220, "Unknown crypto error: " + ewr.n(ex)); } }
        private void DigestBytes(byte[] data) { if(hash!= null){ hash.H(data); } }
        private void DigestRange(byte[] data, int offset, int length) { if(hash!= null){ hash.B(data, offset, length); } }
        /// <summary>
        /// The finished flag keeps the digest from being taken twice when reads go on past the end;
        /// a failure while closing the file is swallowed.
        /// </summary>
        private void Finish() { if (finished == false) { finished = true; if (hash != null) { digest = hash.g(); } if (verificationDirectory.Equals("") == false) { BSL xml = new BSL(); xml.fx("<AsyncMDNVerificationData>\n"); xml.fx("<OriginalContentMIC>" + H() + "</OriginalContentMIC>\n"); xml.fx("<OriginalMDNOptions>" + mdnOptions + "</OriginalMDNOptions>\n"); if (ewa.lP(customData) == false) { xml.fx("<CustomData>" + customData + "</CustomData>\n"); } xml.fx("</AsyncMDNVerificationData>\n"); Bhq file = new Bhq(verificationDirectory, verificationFileName); byte[] data = ewa.BU(xml.n()); BSC output = null; try { output = new BSC(file); output.WQ(data, 0, data.Length); } catch (System.IO.IOException ex) { throw new ewr(ex, 10614, ewr.n(ex)); } finally { try { if (output != null) { output.vQ(); } } catch (System.IO.IOException) { } } } } }
        /// <summary>
        /// Example: for code 4 the text is the encoded digest followed by ", sha-256\r\n".
        /// </summary>
        public string H() { string mic = ""; if(digest != null) {mic += ewa.Br( this.i()); if(micAlgorithm == 2) mic += ", md5\r\n"; else if(micAlgorithm == 1) mic += ", sha1\r\n"; else if(micAlgorithm == 4) mic += ", sha-256\r\n"; else if(micAlgorithm == 5) mic += ", sha-384\r\n"; else if(micAlgorithm == 6) mic += ", sha-512\r\n"; else if(micAlgorithm == 3) mic += ", sha-224\r\n"; } return mic; }
        private int count; private int position;private int micAlgorithm = 0;
        private bool finished = false;private byte[] buffer = new byte[65536];
        private byte[] digest = null;
        private string verificationDirectory = "";
        private string mdnOptions = "";
        private string verificationFileName = "";
        private string customData = "";
        private BSi inner = null;
        private eiC hash = null;
    }
}
