/*
 * Streaming Base64 decoder: a() skips bytes outside the alphabet, keeps an unfinished group of
 * four in quad and quadCount across calls, and returns only the bytes decoded from complete
 * groups.
 */
using nsoftware.IPWorksEDI;
namespace alviVia {
internal sealed class eoz {
	private static sbyte[] decodeTable;
	private static int tableLength;
	static eoz() {
		decodeTable = new sbyte[128];
		tableLength = decodeTable.Length;
		for (int index = 0; index < 123; index++) {
			decodeTable[index] = -1;
		}
		
		string alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
		for (int index = 0; index < alphabet.Length; index++) {
			decodeTable[alphabet[index]] = (sbyte)index;
		}
		
		// '=' maps to 99 so that padding stands apart from the data values 0 to 63.
		decodeTable['='] = 99;
	}
	
    private sbyte[] quad = new sbyte[4];
    private int quadCount = 0;

    public eoz() { }

	public byte[] a(byte[] data, int offset, int length)  {
		int end = length + offset;
		edB result = new edB();
		int position = offset;
		while (position < end) {
			while (quadCount < 4) {
				if (!(position < end)) {
					return result.V();
				}
				
				if (data[position] < tableLength && !(decodeTable[data[position]] < 0)) {
					quad[quadCount++] = decodeTable[data[position]];
				}
				
				position++;
			}
			
			if (quadCount < 4) {
				return result.V();
			}
			
			// Decode
			int byteCount = (quad[3] == 99 ? (quad[2] == 99 ? 1 : 2) : 3);
			// Padding sets the byte count: "TQ==" gives 19, 16, 99, 99, so one byte, (19<<2 |
			// 16>>4) = 77, is written.
			switch (byteCount) {
				case 1:
					result.Os((byte) ((quad[0] << 2 | quad[1] >> 4) & 255));
					break;
					
				case 2:
					result.Os((byte) ((quad[0] << 2 | quad[1] >> 4) & 255));
					result.Os((byte) ((quad[1] << 4 | quad[2] >> 2) & 255));
					break;
					
				case 3:
					result.Os((byte) ((quad[0] << 2 | quad[1] >> 4) & 255));
					result.Os((byte) ((quad[1] << 4 | quad[2] >> 2) & 255));
					result.Os((byte) ((quad[2] << 6 | ((byte)quad[3])) & 255));
					break;
			}
			
			quadCount = 0;
		}
		
		return result.V();
	}
}
}
