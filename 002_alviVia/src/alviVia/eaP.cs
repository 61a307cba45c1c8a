/*
 * Incremental scanner for a CMS body framed by the k begin marker and the g end marker. B takes
 * each chunk and publishes through rO, rv and rU the slice the caller should use, and rd tells
 * whether a body was entered. Partial markers can straddle chunks, so the edB buffer holds those
 * bytes between calls, and rG must follow the last chunk.
 */
using System;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal sealed class eaP {
 	public byte[] rO() {
        return outputBuffer;
    }

    public int rv() {
        return outputOffset;
    }

    public int rU() {
        return outputLength;
    }

    public bool rd() {
        return inBody;
    }

    /// <summary>
    /// After the last chunk: inside a body, the held end marker must pass edB.M against g or
    /// "Invalid PEM data." is thrown; if the begin marker was still being matched, the held bytes
    /// are returned and the scanner goes idle; otherwise null.
    /// </summary>
    public byte[] rG() {
        if (inBody) {
            if (!edB.M(buffer.V(), g)) throw new ewr(10000, "Invalid PEM data.");
        }

        if (lookingForBegin && !inBody && buffer.j() > 0) {
            byte[] pending = buffer.V();
            buffer.B();
            lookingForBegin = inBody = false;
            return pending;
        } else return null;
    }

	private bool lookingForBegin = true;
	private bool inBody = false;
	private byte[] outputBuffer = null;
	private int outputOffset = 0;
	private int outputLength = 0;
	private edB buffer = new edB();
	
    public static byte[] k = ewa.By("-----BEGIN CMS-----");
    public static byte[] g = ewa.By("-----END CMS-----");
	
	/// <summary>
	/// Returns true when rO, rv and rU hold this chunk's output, which may be empty; false when
	/// nothing was published, as when this call's own first bytes fail the begin test.
	/// </summary>
	public bool B(byte[] data, int offset, int length) {
        bool hasOutput = false;
		if (lookingForBegin) {
			// Only the bytes still missing from k are taken, e.g. with 5 bytes held and the
			// 19-byte begin marker, at most 14 more.
			int needed = k.Length - buffer.j();
			if (length < needed) needed = length;
			buffer.Ap(data, offset, offset + needed);
			if (edB.a(k, buffer.V())) {
				if (buffer.j() == k.Length) {
					inBody = true;
					lookingForBegin = false;
					buffer.B();
					offset += needed;
					length -= needed;
					outputBuffer = data;
					outputOffset = offset;
					outputLength = length;
					hasOutput = true;
				} else {
					// The held bytes are still a possible start of the marker, so the call reports
					// empty output and waits for more.
					outputBuffer = ewY.h;
					outputOffset = outputLength = 0;
					return true;
				}
			}
			else {
                // The begin search stops for good; bytes held from earlier calls plus the rest of
                // this chunk become the output.
                lookingForBegin = false;
                if (needed == buffer.j()) {
                    hasOutput = false;
                }
                else {
                    buffer.Ap(data, offset + needed, offset + length);
                    outputBuffer = buffer.V();
                    outputOffset = 0;
                    outputLength = outputBuffer.Length;
                    hasOutput = true;
                }
			}
			
			buffer.B();
		}
		
		if (inBody) {
			// Once an end-marker candidate is held, all later input is withheld, and anything past
			// the first g.Length held bytes must be whitespace.
			if (buffer.j() > 0) {
				buffer.Ap(data, offset, offset + length);
				if (buffer.j() > g.Length) {
					byte[] trailing = buffer.OI(g.Length);
					for (int index = 0; index < trailing.Length; index++) {
						if (trailing[index] != ' ' && trailing[index] != '\t' && trailing[index] != '\r' && trailing[index] != '\n')
							throw new ewr(10000, "Invalid PEM data.");
					}

					buffer.Oc(g.Length);
				}
	
				outputBuffer = ewY.h;
				outputOffset = 0;
				outputLength = 0;
				return true;
			}

			// Try to find the end-marker....
		    int start = Math.Max(offset, offset + length - (g.Length + 8));
		    for (int position = start; position < offset + length; position++) {
		        if (data[position] == (byte)'-') {
	                buffer.Ap(data, position, offset + length);
					if (buffer.j() > g.Length) {
						byte[] trailing = buffer.OI(g.Length);
						for (int index = 0; index < trailing.Length; index++) {
							if (trailing[index] != ' ' && trailing[index] != '\t' && trailing[index] != '\r' && trailing[index] != '\n')
								throw new ewr(10000, "Invalid PEM data.");
						}

						buffer.Oc(g.Length);
					}
                    outputBuffer = data;
                    outputOffset = offset;
                    outputLength = position - offset;
                    return true;
		        }
		    }
		}
		
		return hasOutput;
	}
}
}
