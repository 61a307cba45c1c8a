/*
 * Decodes a message from the input. NT chooses between two paths. When kce is non-empty and c is 6
 * or 7, it verifies a detached signature. Otherwise it parses armor, copies the headers into kbr,
 * and either hands armor type 6 to DU or reads packets. ReadPacketsAsync reads packets one at a
 * time and classifies the message by the first meaningful tag. It recurses into compressed data
 * and streams literal data to kcb, feeding it to hashes held in the shared Jit state. DecryptAsync
 * recovers a session key from earlier tag 1 or tag 3 packets, decrypts tag 9 or 18 data and reads
 * the inner packets through ReadPacketsAsync again.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography;
#pragma warning disable 1591
namespace alviVia
{
	internal sealed partial class Jix : Jia, Jii, JiN
	{
		private async Task NT()
		{
			bool detached = false;
			bool decodedArmoredMessage = false;
			Jid armor = new Jid();
			kbr.Clear();
			// The detached path needs a non-empty kce and c of 6 or 7; otherwise armor reads the
			// message from kca and kdb.
			if (kce != null && kce.L() > 0 && (c == 6 || c == 7))
			{
				detached = true;
				Dk("Detached signature specified.");
				// When Jiu.YS accepts kce's text, kce is replaced by the data Jiu.q loads into
				// fileName, so the steps below see the loaded bytes.
				if (Jiu.YS(kce.F()))
				{
					JoP fileName = new JoP();
					fileName.M("Read deatched signature data from: \"");
					fileName.o(kce.F(), kce.L());
					fileName.j("\"");
					Dk(fileName.F());
					fileName.H();
					await Jiu.q(kce.F(), fileName);
					kce.wb(fileName);
				}
				Da("Checking if detached signature is ASCII armored or not");
				// Only the first byte, checked by Jiu.YO, decides between armored and raw
				// handling.
				if (Jiu.YO(kce.t()[0]))
				{
					Da("Detached signature is ASCII armored, starting to decode");
					armor.C(kce, false);
					Da("ASCII armored decoding complete");
					// An armored detached signature must decode to armor type 5; any other type
					// fails with code 119 before verification.
					if (armor.V() != 5)
					{
						throw new Jqo(119, "Not a signature message.");
					}
					await VerifyDetachedSignatureAsync(armor.q(), armor.n());
				}
				else
				{
					Da("Detached signature is not ASCII armored");
					await VerifyDetachedSignatureAsync(kce.t(), kce.L());
				}
				kce.H();
			}
			else
			{
				armor.u(this);
				await armor.M(kca, kdb);
			}
			// Type 99 marks input without armor, so headers reach kbr only for armored input; kbr
			// was cleared at the start so earlier headers never remain.
			if (armor.V() != 99)
			{
				Da("Starting to read message headers");
				for (int h = 0; h < armor.g(); h++)
				{
					kbr.Add(new hw(armor.w(h), armor.B(h)));
				}
				Da("Finished reading message headers");
			}
			// The header scan runs only when kdd is 0. O is reset, then set if any header value
			// contains "PGP Command Line", which later makes literal data be tried as nested
			// packets. When kdd is not 0, O keeps its earlier value.
			if (kdd == 0)
			{
				O = false;
				int headerCount = armor.g();
				for (int h = 0; h < headerCount; h++)
				{
					JoP header = new JoP();
					header.M(armor.B(h));
					if (header.wc("PGP Command Line") >= 0)
					{
						O = true;
						Da("Found special version header, will recursive decode the message.");
						break;
					}
				}
			}
			if (!detached && armor.V() != 99)
			{
				Da("Message is ASCII armored, starting to decode");
				// Type 6 goes wholly to DU and skips packet reading below; type 5 only logs a
				// warning, and packets are still read.
				if (armor.V() == 6)
				{
					decodedArmoredMessage = true;
					await DU(armor);
				}
				else if (armor.V() == 5)
				{
					Dk("Warning: Not a signed message.");
				}
			}
			if (!detached && !decodedArmoredMessage)
			{
				Jit signatureState = new Jit();
				Dk("Starting to read packets");
				// Flags come from c: 8 stops at encrypted data, 5 or 7 sets decrypt, and 6 or 7
				// sets verify, so c = 7 both decrypts and verifies.
				await ReadPacketsAsync(armor, c == 8, c == 5 || c == 7, c == 6 || c == 7, signatureState);
				Dk("Finished reading packets");
			}
		}

		private async Task ReadPacketsAsync(JiK source, bool stopAtEncryptedData, bool decrypt, bool verify, Jit signatureState)
		{
			// 0 means unclassified. The first packet with a known tag sets 1 (tags 1, 3, 9, 18), 2
			// (tag 2), 3 (tag 8), 4 (tag 11) or 5 (tag 4). That value then governs every later
			// packet until a one-pass packet resets it. Tag 10 leaves it at 0, and any other tag
			// throws 123.
			int messageType = 0;
			Joi packets = new Joi();
			Joi signatures = new Joi();
			// Each call allocates its own 128 KiB buffer, so every nesting level reads
			// independently.
			byte[] buffer = new byte[131072];
			while (true)
			{
				int index = packets.Count;
				Da("Reading next packet");
				await JNh.P(source, packets);
				// The loop ends when JNh.P adds nothing. Packets accumulate rather than being
				// replaced, so DecryptAsync can later scan earlier key packets.
				if (!(packets.Count > index))
				{
					Da("No more packets");
					break;
				}
				JNN packet = (JNN)packets[index];
				DQ(packet);
				if (messageType == 0)
				{
					if (packet.D() != 1 && packet.D() != 3 && packet.D() != 9 && packet.D() != 18)
					{
						if (packet.D() == 2)
						{
							messageType = 2;
							Dk("Found signed packet");
						}
						else if (packet.D() == 4)
						{
							messageType = 5;
							Dk("Found one-pass signature packet");
						}
						else if (packet.D() == 8)
						{
							messageType = 3;
							Dk("Found compressed packet");
						}
						else if (packet.D() == 11)
						{
							messageType = 4;
							Dk("Found literal packet");
						}
						else
						{
							if (packet.D() != 10)
							{
								throw new Jqo(123, "Unknown PGP message type");
							}
							Dk("Skip marker packet");
						}
					}
					else
					{
						messageType = 1;
						Dk("Found encrypted packet");
					}
				}
				switch (messageType)
				{
				case 1:
				{
					JoP keyId = new JoP();
					// Tag 1 packets only report their key id through nn and stay in packets for
					// DecryptAsync; tags other than 9 and 18 are passed over.
					if (packet.D() == 1)
					{
						JNo keyPacket = (JNo)packet;
						keyId.H();
						Jiu.i(keyPacket.w(), 8, keyId);
						nn(keyId.F(), Jiu.mQ(keyPacket.F()));
					}
					else
					{
						if (packet.D() != 9 && packet.D() != 18)
						{
							break;
						}
						// Returning here skips decryption and the final signature-structure check,
						// after the key ids have been reported.
						if (stopAtEncryptedData)
						{
							return;
						}
						await DecryptAsync(packet, packets, stopAtEncryptedData, decrypt, verify, signatureState);
					}
					break;
				}
				case 2:
				case 4:
				{
					if (packet.D() == 11)
					{
						Dk("Starting to output message");
						JNL literal = (JNL)packet;

						// If nested reading throws, literal.u() is called; either way the literal
						// is then read and written below.
						if (O)
						{
							try
							{
								Dk("trying to recursive decode.");
								Jit nestedState = new Jit();
								await ReadPacketsAsync(literal, stopAtEncryptedData, decrypt, verify, nestedState);
							}
							catch (Exception)
							{
								Dk("Recursive decode fail, rolling back.");
								literal.u();
							}
						}

						try
						{
							int count;
							do
							{
								// A count of 0 keeps looping; only a negative count from WJ ends
								// it.
								count = await literal.WJ(buffer, 131072);
								if (count > 0)
								{
									if (verify)
									{
										// With no hash started yet, one hash per algorithm in
										// Jiu.X() is created so that a signature arriving after
										// the data can still be checked.
										if (signatureState.U.Count <= 0)
										{
											for (int h = 0; h < Jiu.X().Length; h++)
											{
												signatureState.S.S(Jiu.X()[h]);
												xe hash = Jiu.P(Jiu.X()[h]);
												signatureState.U.Add(hash);
											}
										}
										try
										{
											for (int h = 0; h < signatureState.U.Count; h++)
											{
												xe hash = (xe)signatureState.U[h];
												Jiu.o(hash, buffer, 0, count);
											}
										}
										catch (CryptographicException ex)
										{
											throw new Jqo(ex);
										}
									}
									await kcb.Al(buffer, 0, count);
								}
							}
							while (count >= 0);
						}
						catch (IOException ex)
						{
							throw new Jqo(ex, 116, "Error writing data.");
						}
						kdf.M(literal.S());
						Dk("Finished outputting message");
						// Signatures buffered before the data are checked only now, once every
						// chunk has been hashed.
						for (int h = 0; h < signatures.Count; h++)
						{
							Dk("Starting to verify message");
							JKP signature = (JKP)signatures[h];
							await o(signature, signatureState.S, signatureState.U);
							Dk("Finished verifying message");
						}
						signatures.Clear();
					}
					else if (packet.D() == 2)
					{
						if (verify)
						{
							// v counts open one-pass packets. With none open, the signature
							// precedes the data and is buffered with a hash for its algorithm.
							// Otherwise it closes a one-pass and is verified at once.
							if (signatureState.v <= 0)
							{
								JKP signature = (JKP)packet;
								int hashAlgorithm = signature.C();
								signatures.Add(packet);
								signatureState.S.S((byte)(hashAlgorithm & 0xFF));
								xe hash = Jiu.P(hashAlgorithm);
								signatureState.U.Add(hash);
							}
							else
							{
								Dk("Starting to verify message");
								signatureState.v--;
								JKP signature = (JKP)packet;
								await o(signature, signatureState.S, signatureState.U);
								Dk("Finished verifying message");
							}
						}
						else
						{
							// Without verify, nS is called with code 119 and reading goes on.
							nS(119, "A signature was detected, but not verified.");
						}
					}
					break;
				}
				case 3:
					if (packet.D() == 8)
					{
						Dk("Starting to decompress message");
						// Compressed data is read recursively with the same state, so one-pass
						// counts and hashes carry across the nesting.
						await ReadPacketsAsync((Jiv)packet, stopAtEncryptedData, decrypt, verify, signatureState);
						Dk("Finished decompressing message");
					}
					break;
				case 5:
				{
					Dk("Found One-pass signature, starting to compute hash");
					if (verify)
					{
						signatureState.v++;
						JNi onePass = (JNi)packet;
						signatureState.S.S((byte)(onePass.L() & 0xFF));
						xe hash = Jiu.P(onePass.L());
						signatureState.U.Add(hash);
					}
					// Resetting to 0 lets the following packet be classified anew.
					messageType = 0;
					break;
				}
				}
			}
			// A one-pass left without its signature, or a buffered signature never followed by
			// literal data in this call, fails with 134.
			if (signatureState.v > 0 || signatures.Count > 0)
			{
				throw new Jqo(134, "Unsupported signature structure.");
			}
		}

		/// <summary>
		/// Tries every key and passphrase packet seen so far, stopping once a session key exists.
		/// The first pass calls V with false and the second with true; both passes set the
		/// algorithm.
		/// </summary>
		private async Task DecryptAsync(JNN encrypted, Joi packets, bool stopAtEncryptedData, bool decrypt, bool verify, Jit signatureState)
		{
			JoP keyId = new JoP();
			JoJ sessionKey = new JoJ();
			byte algorithm = 0;
			// The loop stops once sessionKey.F() is positive, so the first packet yielding a key
			// wins. A tag 3 packet is tried only when Jiu.YD rejects k().
			for (int i = 0; sessionKey.F() <= 0 && i < packets.Count; i++)
			{
				JNN packet = (JNN)packets[i];
				if (packet.D() != 1)
				{
					if (packet.D() == 3 && !Jiu.YD(k()))
					{
						JhB passphrasePacket = (JhB)packet;
						passphrasePacket.D(k(), sessionKey);
						algorithm = passphrasePacket.P();
					}
				}
				else
				{
					JNo keyPacket = (JNo)packet;
					keyId.H();
					Jiu.i(keyPacket.w(), 8, keyId);
					Jig decryptor = V(keyId.F(), false);
					if (decryptor != null)
					{
						decryptor.PD(this);
						await decryptor.t(keyPacket);
						sessionKey.Ql(keyPacket.z(), keyPacket.QD());
						algorithm = keyPacket.X();
					}
				}
			}
			JoP message = new JoP();
			message.M("Symmetric algorithm is: ");
			message.j(Jiu.mW(algorithm));
			Dk(message.F());
			// This loop runs only if the first found no key. It retries tag 1 packets with V given
			// true; tag 3 packets are not retried.
			for (int i = 0; sessionKey.F() <= 0 && i < packets.Count; i++)
			{
				JNN packet = (JNN)packets[i];
				if (packet.D() != 1)
				{
					continue;
				}
				JNo keyPacket = (JNo)packet;
				keyId.H();
				Jiu.i(keyPacket.w(), 8, keyId);
				Jig decryptor = V(keyId.F(), true);
				if (decryptor != null)
				{
					decryptor.PD(this);
					await decryptor.t(keyPacket);
					sessionKey.Ql(keyPacket.z(), keyPacket.QD());
					algorithm = keyPacket.X();
				}
			}
			if (sessionKey.F() <= 0)
			{
				throw new Jqo(130, "The required decryption key was not specified.");
			}
			// algorithm is the value from the packet that produced the key, or 0 if none set it.
			if (!Jiu.Js(Jiu.i(), algorithm))
			{
				JoP error = new JoP();
				error.M("Unsupported symmetric algorithm: ");
				error.j(Jiu.mW(algorithm));
				error.j(".");
				throw new Jqo(125, error.F());
			}
			Da("Decrypted packets:");
			if (encrypted.D() == 9)
			{
				// Tag 9 data is refused when PP is set, even with a valid key.
				if (PP)
				{
					throw new Jqo(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
				}
				JhJ data = (JhJ)encrypted;
				await data.w(sessionKey.i(), sessionKey.F(), algorithm);
				await ReadPacketsAsync(data, stopAtEncryptedData, decrypt, verify, signatureState);
			}
			else if (encrypted.D() == 18)
			{
				Jhe protectedData = (Jhe)encrypted;
				await protectedData.o(sessionKey.i(), sessionKey.F(), algorithm);
				await ReadPacketsAsync(protectedData, stopAtEncryptedData, decrypt, verify, signatureState);
				// w() runs only after the inner packets have been read.
				protectedData.w();
			}
			// kci is set only when decryption and inner reading raised no exception.
			kci = true;
		}
	}
}
