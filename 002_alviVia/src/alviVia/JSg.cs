/*
 * Decodes quoted-printable data in pieces: each E call decodes the leftover plus new bytes and
 * keeps an unfinished escape for the next call.
 */
namespace alviVia{
using System;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;
internal sealed class JSg
{
	/// <summary>
	/// Undecoded tail from the last call, such as a lone '=', put in front of the next input.
	/// </summary>
	internal byte[] I=new byte[0];
	public JSg() {
	}
	public byte[] E(byte[] data,int offset,int count) {
		byte[] single=new byte[1];
		byte[] input=new byte[I.Length+count];
		Array.Copy(I,0,input,0,I.Length);
		Array.Copy(data,offset,input,I.Length,count);
		Jqz decoded=new Jqz();
		int current;
		int consumed=0;
		byte[] hex=new byte[2];
		while (consumed<input.Length) {
			int next=consumed;
			current=input[next++];
			if (current==61) {
				if (!(next<input.Length)) {
					break;
				}
				int first=input[next++];
				if (first==61) {
					if (!(next+2<input.Length)) break;
					if (input[next++]==13&&input[next++]==10) {
						first=input[next++];
					}
					else throw new Jqo(1,"Protocol error.");
				}
				hex[0]=(byte)first;
				if (!(next<input.Length)) break;
				hex[1]=input[next++];
				// '=' followed by CR LF is a soft line break and yields nothing.
				if (hex[0]==13 && hex[1]==10) {
					consumed=next;
					continue;
				}
				if ((hex[0]>=48 && hex[0]<=57 || hex[0]>=65 && hex[0]<=70 || hex[0]>=97 && hex[0]<=102) && (hex[1]>=48 && hex[1]<=57 || hex[1]>=65 && hex[1]<=70 || hex[1]>=97 && hex[1]<=102)) {
					// Digits subtract 48, uppercase 55, lowercase 87, so '3' then 'd' gives 3 and
					// 13, the byte 0x3D.
					int value=(byte)(hex[0]-(hex[0]>96?87:(hex[0]>64?55:48))<<4&0xf0);
					value|=(byte)(hex[1]-(hex[1]>96?87:(hex[1]>64?55:48))&0xf);
					single[0]=(byte)(value&0xFF);
					decoded.k(single,0,1);
				}
				else {
					throw new Jqo(1,"Protocol error.");
				}
			}
			else {
				decoded.B(current);			
			}
			consumed=next;
		}
		I=JqY.S(input,consumed,input.Length-consumed);
		return decoded.H();
	}
}
}
