using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The members of the async OpenPGP engine Jix that its callers use and no piece holds, each the
	/// async twin of a sync member beside it: aI signs (alviVia.GisbPgpAndRnifParts.cs, InternalSignAsync; twin of al),
	/// P walks a decoded packet list (Jix.VerifyAsync.cs; twin of k in Jix.DecodeAndStreamEncode.cs), n checks a clear-signed text
	/// held in memory (Jix.VerifyAsync.cs; twin of w), o checks one signature against the hash of its
	/// algorithm (Jix.DecodeAsync.cs, Jix.VerifyAsync.cs; twin of a), and t ends a progress report (lp, Jix.EncodeAndEvents.cs).
	/// </summary>
	internal sealed partial class Jix {
		public async Task aI() {
			await this.Dy(3);
		}

		/// <summary>
		/// After a progress report the running call stops if it was cancelled or an event recorded
		/// an error (JY.V).
		/// </summary>
		private void t() {
			this.V();
		}

		private async Task o(JKP signature, JoP hashIds, Joi hashers) {
			for (int i = 0; !(i > hashIds.L()); i++) {
				if (!(i < hashIds.L())) {
					throw new Jqo(119, "Cannot find hash value.");
				}
				if (signature.C() == (hashIds.wM(i) & 255)) {
					xe copy = Jiu.B((xe)hashers[i]);
					await VerifySignatureAsync(signature, copy);
					return;
				}
			}
		}

		private async Task n(string text, byte[] data, int length) {
			JoP content = new JoP();
			JoP log = new JoP();
			Jiu.Jb(content, text);
			try {
				await kcb.Al(content.t(), 0, content.L());
			} catch (IOException ex) {
				throw new Jqo(ex, 116, "Error writing data.");
			}
			Joi packets = new Joi();
			JNh.k(packets, data, length);
			log.M("Packets in clear signature: count = ");
			log.L(packets.Count);
			Da(log.F());
			DN(packets);
			JoP canonical = new JoP();
			JNL literal = new JNL();
			Jiu.o(content, canonical);
			literal.t(canonical.t(), canonical.L());
			literal.E(116);
			for (int i = 0; i < packets.Count; i++) {
				JNN packet = (JNN)packets[i];
				if (packet.D() == 2) {
					await VerifyLiteralAsync((JKP)packet, literal);
				}
			}
		}

		/// <summary>
		/// State machine over the packet tags, as k: 0 dispatches, 1 collects an encrypted run (1, 3,
		/// 9, 18) and replaces it by its decrypted packets, 2 verifies, 3 decompresses and 4 writes
		/// the literal data (or decodes it again as packets when O is set).
		/// </summary>
		private async Task P(Joi packets, bool listOnly, bool decrypt, bool verify) {
			if (packets == null || !(packets.Count > 0)) return;
			int state = 0;
			int start = 0;
			JoP log = new JoP();
			for (int index = 0; !(index > packets.Count); index++) {
				JNN packet = index < packets.Count ? (JNN)packets[index] : null;
				switch (state) {
					case 0:
						if (packet == null) {
							return;
						}
						if (!(packet.D() != 1 && packet.D() != 3 && packet.D() != 9) || packet.D() == 18) {
							state = 1;
							Dk("Found encrypted packet");
						} else if (packet.D() == 2 || packet.D() == 4) {
							state = 2;
							Dk("Found signed packet");
						} else if (packet.D() == 8) {
							state = 3;
							Dk("Found compressed packet");
						} else if (packet.D() == 11) {
							state = 4;
							Dk("Found literal packet");
						} else if (packet.D() == 10) {
							Dk("Skip marker packet");
						} else {
							throw new Jqo(123, "Unknown PGP message type");
						}
						if (state != 0) {
							start = index;
							index--;
						}
						break;
					case 1:
						if (packet == null || packet.D() != 1 && packet.D() != 3 && packet.D() != 9 && !(packet.D() == 18)) {
							if (listOnly | decrypt) {
								Joi decrypted = new Joi();
								Dk("Starting to decrypt message");
								E(packets, start, index, listOnly, decrypted);
								while (index > start) {
									packets.RemoveAt(start);
									index--;
								}
								for (int j = 0; j < decrypted.Count; j++) {
									packets.j(decrypted[j], index + j);
								}
								Dk("Finished decrypting message");
							}
							state = 0;
							index--;
						}
						break;
					case 2:
						if (packet != null) {
							Dk("Starting to verify message");
							if (packet.D() == 4) {
								if (verify) {
									JNL literal = null;
									int depth = 0;
									int position = index;
									for (; position < packets.Count; position++) {
										JNN current = (JNN)packets[position];
										if (current.D() == 4) {
											depth++;
										} else if (current.D() == 11) {
											literal = (JNL)current;
										} else if (current.D() == 2) {
											depth--;
											if (depth == 0) {
												break;
											}
										}
									}
									if (literal == null || !(position < packets.Count)) {
										throw new Jqo(134, "Unsupported signature structure.");
									}
									await VerifyLiteralAsync((JKP)packets[position], literal);
									packets.RemoveAt(position);
									packets.RemoveAt(index);
									state = 0;
									index--;
								} else {
									state = 0;
								}
							} else if (packet.D() == 2) {
								if (verify) {
									if (index + 1 < packets.Count) {
										JNN next = (JNN)packets[index + 1];
										if (next.D() == 11) {
											await VerifyLiteralAsync((JKP)packet, (JNL)next);
											packets.RemoveAt(index);
											state = 0;
											index--;
										}
									}
								} else {
									nS(119, "A signature was detected, but not verified.");
									state = 0;
								}
							}
							Dk("Finished verifying message");
						}
						break;
					case 3:
						if (packet != null && packet.D() == 8) {
							Joi decompressed = new Joi();
							JoP data = new JoP();
							Dk("Starting to decompress message");
							((Jiv)packet).n(data);
							JNh.k(decompressed, data.t(), data.L());
							log.M("Decompressed packets: count = ");
							log.L(decompressed.Count);
							Da(log.F());
							DN(decompressed);
							packets.RemoveAt(index);
							for (int j = 0; j < decompressed.Count; j++) {
								packets.j(decompressed[j], index + j);
							}
							state = 0;
							index--;
							Dk("Finished decompressing message");
						}
						break;
					case 4:
						if (packet != null && packet.D() == 11) {
							Dk("Starting to output message");
							JNL literalData = (JNL)packet;
							// A failed nested parse is not an error: the literal is then written as it is.
							if (O) {
								bool recursed = false;
								Joi inner = new Joi();
								try {
									Dk("trying to recursive decode.");
									JNh.k(inner, literalData.M(), literalData.t());
									recursed = true;
								} catch (System.Exception) {
									Dk("Recursive decode finished.");
								}
								if (recursed) {
									Dk("Starting to decode packets");
									DN(packets);
									await P(inner, listOnly, decrypt, verify);
									break;
								}
							}
							try {
								await kcb.Al(literalData.M(), 0, literalData.t());
							} catch (IOException ex) {
								throw new Jqo(ex, 116, "Error writing data.");
							}
							kdf.M(literalData.S());
							Dk("Finished outputing message");
						}
						break;
				}
			}
		}

		/// <summary>Hashes a literal packet with the signature's algorithm and checks it (twin of E(JKP, JNL)).</summary>
		private async Task VerifyLiteralAsync(JKP signature, JNL literal) {
			xe hasher = Jiu.P(signature.C());
			try {
				Jiu.F(hasher, literal.M(), literal.t());
			} catch (CryptographicException ex) {
				throw new Jqo(ex);
			}
			await VerifySignatureAsync(signature, hasher);
		}
	}
}
