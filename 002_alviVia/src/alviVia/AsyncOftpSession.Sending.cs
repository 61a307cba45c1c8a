/*
 * Prepares an outgoing file and streams it over a file-transfer session as data packets, and
 * builds and sends the session's command packets. Y runs the source through optional signing,
 * compression and encryption stages, each writing a temporary file next to the base path and
 * reopening it as the new source. Ur picks the source, slices it into small chunks inside
 * size-limited data packets, reports progress, then cleans up and sends the closing packet through
 * lK. lK and t build a packet for a given type or end reason and hand it to ld; the shared fields
 * inm, inw and iny carry the intermediate file name, record count and byte total between these
 * methods.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using  System.Security.Cryptography.X509Certificates;
using  System.Threading.Tasks;
namespace alviVia{
internal sealed partial class AsyncOftpSession : Ku{
	public async Task<JaJ> Y(JaJ source, string fileName, bool moveToProcessed){
			string basePath = "";
			// Tracks the newest intermediate file; it starts empty so the caller's original file
			// is never deleted, while each later stage deletes the file the stage before it
			// produced.
			string currentFile = "";
			if (Ux() || Uf()){
				basePath = JMg.k(ino, fileName, biz);
			}
			if (UM()){
				No certificate = await j(3);
				if (certificate == null){
					throw new Jqo(686, "No certificate was specified.");
				}
				Jad signedOutput = new Jad(basePath + ".signed");
				AsyncSmimeEngine signer = new AsyncSmimeEngine(new JMB(this), new Object());
				signer.UN(BV(ipl));
				signer.Uw(false);
				await signer.U("IncludeHeaders=false"); 
				await signer.U("IncludeInternalHeaders=false"); 
				signer.UI(false);
				signer.M(await j(3));
				await signer.C(source); 
				await signer.Y(signedOutput); 
				await signer.D(); 
				source.QN();
				signedOutput.QN();
				if (currentFile.Length > 0){
					new Jox(currentFile).M();
				}
				currentFile = basePath + ".signed";
				source = new Jaw(currentFile);
				signedOutput = null;
				signer = null;
			}
			if (Uf()){
				Jad compressedOutput = new Jad(basePath + ".compressed");
				source = new JhK(source, "", null);
				int bytesRead = 0;
				byte[] buffer = new byte[65536];
				// A zero return from k ends the copy, so the whole wrapped stream lands in the
				// .compressed file.
				while ((bytesRead = await source.k(buffer, 0, buffer.Length)) > 0){
					await compressedOutput.Al(buffer, 0, bytesRead); 
				}
				source.QN();
				compressedOutput.QN();
				if (currentFile.Length > 0){
					new Jox(currentFile).M();
				}
				currentFile = basePath + ".compressed";
				source = new Jaw(currentFile);
				compressedOutput = null;
				buffer = null;
			}
			if (UJ()){
				if (ioa == null && ioe == null){
					throw new Jqo(685, "No certificate was specified.");
				}
				Jad encryptedOutput = new Jad(basePath + ".encrypted");
				AsyncSmimeEngine encryptor = new AsyncSmimeEngine(new JMB(this), new Object());
				encryptor.Uw(false);
				await encryptor.U("IncludeHeaders=false"); 
				await encryptor.U("IncludeInternalHeaders=false"); 
				await encryptor.C(source); 
				await encryptor.Y(encryptedOutput); 
				// Recipient certificates and the cipher are set after input and output are bound
				// but before B runs, which is the call that produces the encrypted output.
				if (ioa != null) encryptor.Gn().Add(ioa);
				if (ioe != null) encryptor.Gn().Add(ioe);
				// a selects the cipher: 0 gives 3DES and 1 gives AESCBC256; any other value leaves
				// the engine's own setting.
				switch (a) {					case 0 :
					encryptor.Ub("3DES");
					break;
					case 1 :
					encryptor.Ub("AESCBC256");
					break;
				}
				await encryptor.B(); 
				source.QN();
				encryptedOutput.QN();
				if (currentFile.Length > 0){
					new Jox(currentFile).M();
				}
				currentFile = basePath + ".encrypted";
				source = new Jaw(currentFile);
				encryptedOutput = null;
				encryptor = null;
			}
			// When moving, the final file is renamed to fileName plus ".processed" in the
			// directory given by processedFile.w(), and null is returned; otherwise its path is
			// kept in inm so Ur can delete it after sending.
			if (moveToProcessed){
				source.QN();
				Jox processedFile = new Jox(currentFile);
				Jq.r(currentFile, Path.Combine(processedFile.w(), fileName + ".processed"));
				inl = processedFile.fX();
				source = null;
				processedFile = null;
			}
			else {
				inm = currentFile;
			}
			return source;
		}
	public async Task Ur(){
			iny = 0L;
			string transferId = nW();
			h(1, new string[]{ins}, m, transferId, ioz.C(), ioz.E());
			JaJ source = ipm;
			try {
				try {
					// Source priority: the ready stream ipm, then a JaB built from ipn, and only
					// then the file named by ins.
					if (source == null && ipn != null){
						source = new JaB(ipn);
					}
					else if (source == null && ipn == null){
						source = new Jaw(ins);
					}
					if (UO() && !Ut()){
						ioz.JH();
					}
					// Cleared before preparation so that a non-empty inm afterwards means an
					// intermediate file exists, which decides the progress name and the cleanup in
					// finally.
					inm = "";
					source = await lP(source); 
					string displayName = inm.Length > 0 ? inm : ins;
					int bufferIndex = 1;
					int bytesRead = 0;
					inw = 0;
					iny = 0L;
					int recordSize = JMg.P(i, Uf() || Ux(), inv);
					// Fixed-size records are read whole into a buffer of recordSize bytes;
					// otherwise 4096-byte reads are used.
					byte[] buffer = recordSize > 0 ? new byte[recordSize] : new byte[4096];
					NY reader = new NY(source);
					source = reader;
					JBr packet = new JBr(true);
					packet.L("D");
					while ((bytesRead = await source.WG(buffer)) >= 0){
						int offset = 0;
						int maxPacketSize = ipa.E();
						iny = iny + bytesRead;
						while (offset < bytesRead){
							if (!inh) {
								await lK(84); 
								return;
							}
							// Each chunk holds at most 63 bytes and must also fit the packet after
							// its one-byte header; for a 100-byte read into an empty packet with
							// room to spare, chunks are 63 then 37 bytes.
							int chunkSize = System.Math.Min(63, bytesRead - offset);
							chunkSize = System.Math.Min(chunkSize, maxPacketSize - (packet.R() + 1));
							// With fixed records, the chunk that finishes the read buffer closes
							// one record and bumps the record count inw.
							bool lastInRecord = recordSize != 0 && !(offset + chunkSize < bytesRead);
							if (lastInRecord){
								inw = inw + 1;
							}
							if (recordSize == 0){
								bool endOfChunk = offset + chunkSize >= bytesRead;
								if (endOfChunk){
									// Without records, the end flag is set only when this chunk
									// ends the read and reader.M() returns false.
									endOfChunk = !(await reader.M());
								}
								lastInRecord = endOfChunk;
							}
							packet.k(w(lastInRecord, false, chunkSize));
							if (UO() && !Ut()){
								ioz.cM(JqY.S(buffer, offset, chunkSize));
							}
							packet.B(buffer, offset, chunkSize);
							offset += chunkSize;
							if (packet.R() >= maxPacketSize){
								await ld(packet); 
								int remaining = bytesRead - offset;
								// Progress reports bytes already packed, so the unsent tail of the
								// current read is subtracted from iny.
								A(1, displayName, this.m, transferId, ioz.C(), ioz.E(), iny - remaining, JY.bil);
								if (bufferIndex == nL()){
									bufferIndex = 1;
								}
								else bufferIndex++;
								packet = new JBr(true);
								packet.L("D");
							}
						}
					}
					// A length above 1 means the packet holds data beyond the leading "D" byte.
					if (packet.R() > 1){
						await ld(packet); 
						A(1, displayName, this.m, transferId, ioz.C(), ioz.E(), iny, JY.bil);
						if (bufferIndex == nL()){
							bufferIndex = 1;
						}
						else bufferIndex++;
					}
					displayName = null;
					buffer = null;
					packet = null;
				} catch (Exception sendError){
					throw new Jqo(679, "Error sending files specified: " + Jqo.B(sendError));
				}
			}
			finally {
				// Cleanup closes the stream and deletes the intermediate file only when imw.bJ()
				// is true, and ignores IOException so an error from the try block is not replaced.
				if (source != null && imw.bJ()){
						try {
							source.QN();
										if (B(inm) > 0) new Jox(inm).M();
						}
						catch (IOException){
						}
					source = null;
				}
				if (UO() && !Ut()) ioz.JO();
			}
			t(1, ins, this.m, transferId, ioz.C(), ioz.E(), 0, "", iny, ioz.D(), new bool[]{true});
			await lK(84); 
			
		}
	public async Task t(int code, string reasonText){
			JBr packet = new JBr(true);
			ipe.k(code);
			ipe.P(reasonText);
			ipe.a(packet, inc);
			await ld(packet); 
			ipe.M();
			
		}
	public async Task lK(int packetType){
			// inc below 2 means protocol version 1.2 or 1.3, where this packet type cannot be
			// sent.
			if (packetType == 78 && inc < 2) throw new Jqo(688, "NERPs are unsupported in protocol version 1.2 and 1.3.");
			JBr packet = new JBr(true);
			try {
			// Several case values are the character codes of the letters they write, such as 84
			// for "T" and 82 for "R"; an unknown type sends an empty packet.
			switch (packetType) {
				case 88 :
				ipa.n(packet);
				break;
				case 72 :
				ioz.M(packet, inc);
				break;
				case 74 :
				packet.L("J");
				break;
				case 82 :
				packet.L("R");
				break;
				case 67 :
				packet.L("C");
				packet.Y("", 2, "Reserved");
				break;
				case 69 :
				{
					No certificate = UO() ? await j(4) : null;
					ipc.n(packet, inc, certificate, biz, Ut());
				}
				break;
				case 78 :
				{
					No certificate = UO() ? await j(4) : null;
					ipc.S(packet, inc, certificate, biz, Ut());
				}
				break;
				case 22 :
				packet.L("IODETTE FTP READY ");
				packet.w(JY.J);
				packet.B();
				break;
				case 50 :
				if (inc == 3){
					packet.L("2");
					packet.D(0L, 17, "");
				}
				else {
					packet.L("2");
					packet.D(0L, 9, "");
				}
				break;
				case 51 :
				packet.L("3");
				packet.L(iph);
				packet.L(ipj ? "Y" : "N");
				if (inc == 3){
					packet.D(ipi.Length, 3, "Answer Reason Length");
					packet.L(ipi);
				}
				break;
				case 52 :
				packet.L("4");
				packet.L(ini ? "Y" : "N");
				// Refusing here also sets X to 2.
				if (!ini) X = 2;
				break;
				case 53 :
				packet.L("5");
				packet.D(99L, 2, "");
				break;
				case 80 :
				packet.L("P");
				break;
				case 84 :
				// Version 3 uses 17-digit fields for the record and byte counts instead of 9 and
				// 12 digits.
				if (inc == 3){
					packet.L("T");
					packet.D(inw, 17, "");
					packet.D(iny, 17, "Total Sent");
				}
				else {
					packet.L("T");
					packet.D(inw, 9, "");
					packet.D(iny, 12, "Total Sent");
				}
				break;
				case 70 :
				ipe.a(packet, inc);
				ipe.M();
				break;
				default :
				break;
			}	await ld(packet); 
			}
			catch (Exception buildError){
				// The send in ld runs inside this try, so send failures are also reported as build
				// errors.
				throw new Jqo(678, "Error building packet to send: " + Jqo.B(buildError));
			}
			
		}
}}
