/*
 * Decodes and encodes OpenPGP packet streams. Nx reads the input and strips ASCII armor when the
 * first byte calls for it. Cleartext and detached signatures then go to their own hashing paths;
 * any other input goes to k, a state machine that decrypts, decompresses, verifies and writes
 * literal data to kcb. Np builds a writer chain (armor, optional encryption, optional compression,
 * literal packet) and streams kca through it, hashing for the signatures that j makes. Every
 * signature check ends in n, which reports a status through nP, and field c selects the operation
 * in both directions.
 */
using System;
namespace alviVia {
internal sealed partial class Jix : Jia, Jii, JiN {
	/// <summary>
	/// Hashes the armored cleartext body with one hasher per hash ID and writes the raw body to
	/// kcb. It then parses the trailing signature block and checks each tag-2 packet through a.
	/// hashIds and hashers are filled in the same order, so position i in one matches position i in
	/// the other, and a relies on that.
	/// </summary>
	private void Dm(Jid armor) {
		JoP log = new JoP();
		JoP hashList = new JoP();
		hashList.M(armor.R());
		Joi hashers = new Joi();
		JoP hashIds = new JoP();
		byte[] buffer;
		JoP canonical, pending;
		int read;
		JoP signatureData;
		Joi packets;
		// A non-empty list is split on commas; otherwise every ID in Jiu.X() gets a hasher.
		// Example for "A,BC" (length 4): QG finds the comma at 1, so name is "A" and end becomes
		// 2; the next QG returns -1, so end becomes 4 and name is "BC"; end++ gives 5, which ends
		// the loop.
		if (hashList.L() > 0) {
			int end = 0;
			int start = 0;
			JoP name = new JoP();
			do {
				start = end;
				end = hashList.QG(",", start);
				end = end < 0 ? hashList.L() : end;
				name.t(hashList.wT(start), end - start);
				name.g();
				hashIds.S(Jiu.Yc(name.F()));
				xe hasher = Jiu.P(Jiu.Yc(name.F()));
				hashers.Add(hasher);
				end++;
			} while (!(end > hashList.L()));
		}
		else {
			for (int i = 0; i < Jiu.X().Length; i++) {
				hashIds.S(Jiu.X()[i]);
				xe hasher = Jiu.P(Jiu.X()[i]);
				hashers.Add(hasher);
			}
		}
		buffer = new byte[131072];
		canonical = new JoP();
		pending = new JoP();
		read = 0;
		do {
			try {
				read = armor.n(buffer, 131072, true);
				if (read > 0) {
					// canonical is cleared for each chunk, but pending is kept across chunks and
					// is only drained after the last one.
					canonical.H();
					Jiu.j(buffer, read, false, canonical, pending);
					for (int i = 0; i < hashers.Count; i++) {
						xe hasher = (xe)hashers[i];
						Jiu.o(hasher, canonical.t(), 0, canonical.L());
					}
					kcb.O(buffer, 0, read);
				}
				else {
					// A non-positive read drains pending through Jiu.o and hashes what remains, so
					// data held back between chunks still reaches the hashers.
					JoP rest = new JoP();
					Jiu.o(pending, rest);
					if (rest.L() > 0) {
						for (int i = 0; i < hashers.Count; i++) {
							xe hasher = (xe)hashers[i];
							Jiu.F(hasher, rest.t(), rest.L());
						}
					}
				}
			} catch (System.IO.IOException ex) {
				throw new Jqo(ex, 116, "Error writing data.");
			} catch (System.Security.Cryptography.CryptographicException ex) {
				throw new Jqo(ex);
			}

		} while (!(read < 0));
		signatureData = new JoP();
		do {
			read = armor.n(buffer, 131072, false);
			if (read > 0) {
				signatureData.B(buffer, read);
			}

		} while (!(read < 0));
		packets = new Joi();
		JNh.k(packets, signatureData.t(), signatureData.L());
		log.M("Packets in clear signature: count = ");
		log.L(packets.Count);
		Da(log.F());
		DN(packets);
		for (int i = 0; i < packets.Count; i++) {
			JNN packet = (JNN)packets[i];
			if (packet.D() == 2) {
				JKP signature = (JKP)packet;
				a(signature, hashIds, hashers);
			}
		}
	}
	/// <summary>
	/// Checks one signature with a hasher that has already been fed the signed data, then reports
	/// the key ID and a status to nP. Status stays 2 when DC finds no key. It becomes 1 on a failed
	/// check and 0 on success, or 3 if the check succeeds and key.PublicKeyPart().Ns(keyId) is
	/// true. When this.e is set, statuses 2 and 1 throw 114 and 119 instead of being reported.
	/// </summary>
	private void n(JKP signature, xe hasher) {
		JoP keyId = new JoP();
		Jiu.i(signature.fe(), 8, keyId);
		B(keyId.F(), Jiu.mr(signature.C()), Jiu.mQ(signature.n()));
		int status = 2;
		Jig key = null;
		key = DC(keyId.F());
		if (key != null) {
			bool verified = false;
			verified = key.S(signature, keyId.F(), hasher);
			status = verified ? 0 : 1;
			if (verified && key.PublicKeyPart().Ns(keyId.F())) status = 3;
		}
		if (this.e) {
			if (status == 2) {
				throw new Jqo(114, "The required signer key could not be found.");
			}

			if (status == 1) {
				throw new Jqo(119, "The signature could not be verified.");
			}
		}

		nP(keyId.F(), status);
	}
	/// <summary>
	/// Checks a detached signature block against data streamed from kca. Each tag-2 packet gets a
	/// hasher built from its own C(), in packet order. Every chunk is fed to all hashers and
	/// written to kcb. The second walk pairs signatures with hashers through index, which works
	/// because both walks skip the same non-signature packets. Empty input throws 141 unless kdb is
	/// set.
	/// </summary>
	private void S(byte[] data, int length) {
		Joi packets = new Joi();
		JoP log = new JoP();
		JNh.k(packets, data, length);
		log.M("Packets in detached signature: count = ");
		log.L(packets.Count);
		Da(log.F());
		DN(packets);
		Joi hashers = new Joi();
		for (int i = 0; i < packets.Count; i++) {
			JNN packet = (JNN)packets[i];
			if (packet.D() == 2) {
				JKP signature = (JKP)packet;
				xe hasher = Jiu.P(signature.C());
				hashers.Add(hasher);
			}
		}
		try {
			byte[] buffer = new byte[131072];
			bool hasData = false;
			int read = 0;
			while ((read = kca.Wd(buffer)) > 0) {
				if (!hasData) hasData = true;
				for (int i = 0; i < hashers.Count; i++) {
					xe hasher = (xe)hashers[i];
					Jiu.o(hasher, buffer, 0, read);
				}
				kcb.O(buffer, 0, read);
				lp(read);
			}
			if (!kdb && !hasData) {
				throw new Jqo(141, Jiu.YP(141));
			}

		} catch (System.IO.IOException ex) {
			throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
		} catch (System.Security.Cryptography.CryptographicException ex) {
			throw new Jqo(ex);
		}

		int index = 0;
		for (int i = 0; i < packets.Count; i++) {
			JNN packet = (JNN)packets[i];
			if (packet.D() == 2) {
				JKP signature = (JKP)packet;
				xe hasher = (xe)hashers[index++];
				n(signature, hasher);
			}
		}
	}
	/// <summary>
	/// Picks the decode path. When kce is set and c is 6 or 7, the message is a detached signature
	/// held in kce; kce is first replaced by the result of Jiu.D when Jiu.YS accepts it, and it is
	/// cleared once copied. Otherwise the message comes from kca through z. Armor type 6 goes to w,
	/// and type 5 goes to S when detached. Anything else is parsed and passed to k: c 8 lists, 5 or
	/// 7 decrypts, 6 or 7 verifies.
	/// </summary>
	private void Nx() {
		JoP message = new JoP();
		bool detached = false;
		if (kce != null && kce.L() > 0 && (c == 6 || c == 7)) {
			detached = true;
			Dk("Detached signature specified, starting to verify detached signature");
			if (Jiu.YS(kce.F())) {
				JoP text = new JoP();
				text.M("Read deatched signature data from: \"");
				text.o(kce.F(), kce.L());
				text.j("\"");
				Dk(text.F());
				text.H();
				Jiu.D(kce.F(), text);
				kce.wb(text);
			}

			message.wb(kce);
			kce.H();
		}
		else {
			z(kca, message);
			if (!kdb && !(message.L() > 0)) {
				throw new Jqo(141, Jiu.YP(141));
			}

		}
		if (!(message.L() > 0)) return;
		kbr.Clear();
		if (Jiu.YO(message.t()[0])) {
			Jid armor = new Jid();
			Dk("Message is ASCII armored, starting to decode ASCII armor");
			armor.C(message, false);
			message.V(armor.q(), armor.n());
			for (int i = 0; i < armor.g(); i++) {
				kbr.Add(new hw(armor.w(i), armor.B(i)));
			}

			if (armor.V() == 6) {
				this.w(armor.X(), armor.q(), armor.n());
				return;
			}

			if (armor.V() == 5) {
				if (detached) {
					S(armor.q(), armor.n());
					return;
				}

				Dk("Warning: Not a signed message.");
			}

			// O turns on recursive decoding in k's literal state. It is decided only when kdd is
			// 0, and only by an armor header containing "PGP Command Line".
			if (kdd == 0) {
				O = false;
				for (int count = armor.g(), i = 0; i < count; i++) {
					JoP header = new JoP();
					header.M(armor.B(i));
					if (!(header.wc("PGP Command Line") < 0)) {
						O = true;
						Da("Found special Version header, will recursive decode the message.");
						break;
					}
				}
			}
		}
		else if (detached) {
			S(message.t(), message.L());
			return;
		}

		Joi packets;
		packets = new Joi();
		JNh.k(packets, message.t(), message.L());
		Dk("Starting to decode packets");
		DN(packets);
		k(packets, c == 8, c == 5 || c == 7, c == 6 || c == 7);
		Dk("Finished decoding packets");
	}
	/// <summary>
	/// State 0 classifies the packet at index; when it chooses a state, it steps index back so that
	/// the same packet is handled again in that state. The loop runs one step past the end with a
	/// null packet, which lets state 1 flush an encrypted run at the end of the list. Handlers that
	/// rewrite the list put their results at the current position and step back, so the new packets
	/// get classified in turn.
	/// </summary>
	private void k(Joi packets, bool listOnly, bool decrypt, bool verify) {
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

					// Tags 1, 3, 9 and 18 all belong to one encrypted run: session-key packets as
					// well as encrypted data.
					if (!(packet.D() != 1 && packet.D() != 3 && packet.D() != 9) || packet.D() == 18) {
						state = 1;
						Dk("Found encrypted packet");
					}
					else if (packet.D() == 2 || packet.D() == 4) {
						state = 2;
						Dk("Found signed packet");
					}
					else if (packet.D() == 8) {
						state = 3;
						Dk("Found compressed packet");
					}
					else if (packet.D() == 11) {
						state = 4;
						Dk("Found literal packet");
					}
					else if (packet.D() == 10) {
						Dk("Skip marker packet");
					}
					else {
						throw new Jqo(123, "Unknown PGP message type");
					}

					if (state != 0) {
						start = index;
						index--;
					}

					break;
				case 1:
					// The run ends at the first packet outside those tags, or at the end of the
					// list. Example: for [1, 18, 11], start is 0 and the run ends at index 2. Both
					// packets are removed, index drops back to 0, and the decrypted packets are
					// inserted from 0, ahead of the 11.
					if (packet == null || packet.D() != 1 && packet.D() != 3 && packet.D() != 9 && !(packet.D() == 18)) {
						// When listOnly is set, E only reports recipients and adds nothing, so the
						// run is removed without replacement. When neither flag is set, the run
						// stays in the list.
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
						// A one-pass packet is paired with its signature by nesting depth: each 4
						// adds one and each 2 subtracts one, and the 2 that brings depth to 0 is
						// the partner. The last literal packet seen before it is the signed data.
						// For [4, 4, 11, 2, 2], the first 4 pairs with the last 2.
						if (packet.D() == 4) {
							if (verify) {
								JNL literal = null;
								int depth = 0;
								int position = index;
								for (; position < packets.Count; position++) {
									JNN current = (JNN)packets[position];
									if (current.D() == 4) {
										depth++;
									}
									else if (current.D() == 11) {
										literal = (JNL)current;
									}
									else if (current.D() == 2) {
										depth--;
										if (depth == 0) {
											break;
										}

									}

								}

								if (literal == null || !(position < packets.Count)) {
									throw new Jqo(134, "Unsupported signature structure.");
								}

								E((JKP)packets[position], literal);
								// The later position is removed first, so index still points at
								// the one-pass packet. The literal packet stays in the list for
								// state 4 to write.
								packets.RemoveAt(position);
								packets.RemoveAt(index);
								state = 0;
								index--;
							}
							else {
								state = 0;
							}
						}
						else if (packet.D() == 2) {
							// A signature that comes before its data is checked only when the very
							// next packet is literal. The signature is then removed, and the
							// literal packet is classified next.
							if (verify) {
								if (index + 1 < packets.Count) {
									JNN next = (JNN)packets[index + 1];
									if (next.D() == 11) {
										JNL signedLiteral = (JNL)next;
										E((JKP)packet, signedLiteral);
										packets.RemoveAt(index);
										state = 0;
										index--;
									}

								}

							}
							else {
								nS(119, "A signature was detected, but not verified.");
								state = 0;
							}

						}

						Dk("Finished verifying message");
					}

					break;
				case 3:
					// The compressed packet is replaced in place by the packets parsed from its
					// content.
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
						// With O set, the literal content is first tried as a packet stream. If
						// parsing succeeds, the inner packets go to a nested k call and the
						// literal is not written. Any exception during parsing means the content
						// is written as plain data.
						if (O) {
							bool recursed = false;
							Joi inner = new Joi();
							try {
								Dk("trying to recursive decode.");
								JNh.k(inner, literalData.M(), literalData.t());
								recursed = true;
							}
							catch (System.Exception) {
								Dk("Recursive decode finished.");
							}

							if (recursed) {
								Dk("Starting to decode packets");
								DN(packets);
								k(inner, listOnly, decrypt, verify);
								break;
							}
						}

						try {
							kcb.O(literalData.M(), 0, literalData.t());
						} catch (System.IO.IOException ex) {
							throw new Jqo(ex, 116, "Error writing data.");
						}

						kdf.M(literalData.S());
						Dk("Finished outputing message");
					}

					break;
			}

		}

	}
	/// <summary>
	/// Finds the hasher whose ID matches C() and checks the signature with Jiu.B(hasher) rather
	/// than the shared hasher. wM(i) is masked to its low 8 bits before the comparison. If i
	/// reaches hashIds.L(), no ID matched and 119 is thrown.
	/// </summary>
	private void a(JKP signature, JoP hashIds, Joi hashers) {
		for (int i = 0; !(i > hashIds.L()); i++) {
			if (!(i < hashIds.L())) {
				throw new Jqo(119, "Cannot find hash value.");
			}

			if (signature.C() == (hashIds.wM(i) & 255)) {
				xe hasher = (xe)hashers[i];
				xe copy = Jiu.B(hasher);
				n(signature, copy);
				return;
			}

		}

	}
	/// <summary>
	/// A fresh hasher built from the signature's C() is fed the first t() bytes of M(); n then does
	/// the key lookup and the check.
	/// </summary>
	private void E(JKP signature, JNL literal) {
		xe hasher = Jiu.P(signature.C());
		try {
			Jiu.F(hasher, literal.M(), literal.t());
		} catch (System.Security.Cryptography.CryptographicException ex) {
			throw new Jqo(ex);
		}
		n(signature, hasher);
	}
	/// <summary>
	/// The text goes through Jiu.Jb and is written to kcb. A copy that goes through Jiu.o becomes
	/// the body of a new literal packet. Every tag-2 packet is checked against that literal through
	/// E, so each one gets its own hasher.
	/// </summary>
	private void w(string text, byte[] data, int length) {
		JoP content = new JoP();
		JoP log = new JoP();
		Jiu.Jb(content, text);
		try {
			kcb.O(content.t(), 0, content.L());
		} catch (System.IO.IOException ex) {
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
				JKP signature = (JKP)packet;
				E(signature, literal);
			}
		}
	}
	/// <summary>
	/// Decrypts packets from start up to end into output. The first pass calls nn for every tag-1
	/// packet, so recipients are reported even when listOnly returns right after it. No session key
	/// throws 130, and an algorithm missing from Jiu.i() throws 125. Each tag 9 or 18 packet is
	/// decrypted with the session key, and its plaintext is parsed and appended to output. Tag 9 is
	/// refused with 146 when PP is set.
	/// </summary>
	private void E(Joi packets, int start, int end, bool listOnly, Joi output) {
		JoP keyId = new JoP();
		JoJ sessionKey;
		byte algorithm;
		JoP log;
		int i = start;
		JNN packet;
		JNo encryptedKey;
		for (; i < end; i++) {
			packet = (JNN)packets[i];
			if (packet.D() == 1) {
				encryptedKey = (JNo)packet;
				keyId.H();
				Jiu.i(encryptedKey.w(), 8, keyId);
				nn(keyId.F(), Jiu.mQ(encryptedKey.F()));
			}

		}

		if (listOnly) return;
		sessionKey = new JoJ();
		algorithm = 0;
		int j = start;
		JNN current;
		JNo publicKeyPacket;
		Jig key;
		JhB passphrasePacket;
		// Keys from V(id, false) and passphrase packets are tried first, and the search stops at
		// the first non-empty session key. The V(id, true) pass runs only if that fails, and it
		// also sets algorithm.
		for (; sessionKey.F() <= 0 && j < end; j++) {
			current = (JNN)packets[j];
			if (current.D() == 1) {
				publicKeyPacket = (JNo)current;
				keyId.H();
				Jiu.i(publicKeyPacket.w(), 8, keyId);
				key = null;
				key = V(keyId.F(), false);
				if (key != null) {
					key.PD(this);
					key.L(publicKeyPacket);
					sessionKey.Ql(publicKeyPacket.z(), publicKeyPacket.QD());
					algorithm = publicKeyPacket.X();
				}

			}
			else if (current.D() == 3) {
				// Passphrase packets are used only when Jiu.YD(k()) is false; the packet fills
				// sessionKey and supplies the algorithm.
				if (!Jiu.YD(k())) {
					passphrasePacket = (JhB)current;
					passphrasePacket.D(k(), sessionKey);
					algorithm = passphrasePacket.P();
				}

			}

		}

		log = new JoP();
		log.M("Symmetric algorithm is: ");
		log.j(Jiu.mW(algorithm));
		Dk(log.F());
		int m = start;
		JNN candidate;
		JNo wildcardKeyPacket;
		Jig wildcardKey;
		for (; sessionKey.F() <= 0 && m < end; m++) {
			candidate = (JNN)packets[m];
			if (candidate.D() == 1) {
				wildcardKeyPacket = (JNo)candidate;
				keyId.H();
				Jiu.i(wildcardKeyPacket.w(), 8, keyId);
				wildcardKey = null;
				wildcardKey = V(keyId.F(), true);
				if (wildcardKey != null) {
					wildcardKey.PD(this);
					wildcardKey.L(wildcardKeyPacket);
					sessionKey.Ql(wildcardKeyPacket.z(), wildcardKeyPacket.QD());
					algorithm = wildcardKeyPacket.X();
				}

			}

		}

		if (!(sessionKey.F() > 0)) {
			throw new Jqo(130, "The required decryption key was not specified.");
		}

		JoP decrypted;
		if (!Jiu.Js(Jiu.i(), algorithm)) {
			JoP error = new JoP();
			error.M("Unsupported symmetric algorithm: ");
			error.j(Jiu.mW(algorithm));
			error.j(".");
			throw new Jqo(125, error.F());
		}

		Da("Decrypted packets:");
		decrypted = new JoP();
		for (int n = start; n < end; n++) {
			JNN dataPacket = (JNN)packets[n];
			decrypted.H();
			if (dataPacket.D() == 9) {
				if (PP) {
					throw new Jqo(146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet.");
				}

				JhJ encryptedData = (JhJ)dataPacket;
				encryptedData.P(sessionKey.i(), sessionKey.F(), algorithm, decrypted);
			}
			else if (dataPacket.D() == 18) {
				Jhe protectedData = (Jhe)dataPacket;
				protectedData.g(sessionKey.i(), sessionKey.F(), algorithm, decrypted);
				protectedData.w();
			}

			if (decrypted.L() > 0) {
				JNh.k(output, decrypted.t(), decrypted.L());
			}

		}

		kci = true;
		DN(output);
	}
	/// <summary>
	/// Clear signing (kbt) goes to Nr and kbs goes to Ng. Otherwise the chain is built from the
	/// outside in: armor, then an encrypted packet around it, then a compressed packet around that,
	/// each becoming the new output. One-pass packets, the literal packet and then the signature
	/// packets go into the innermost output in that order. c 3 or 4 signs; c 2 or 4 encrypts,
	/// unless Jiu.mm(q()) is 0.
	/// </summary>
	private void Np() {
		bool sign = c == 3 || c == 4;
		if (sign && kbt) {
			Dk("Clear signature selected, encryption and compression will be ignored");
			this.Nr();
		}
		else if (sign && kbs) {
			this.Ng();
		}
		else {
			Jid armor = new Jid();
			Dx(armor);
			armor.k(kdc);
			armor.D(this.M() ? 0 : 99);
			armor.GG(kcb);
			bool compress = Jiu.mK(a()) != 0;
			bool encrypt = c == 2 || c == 4;
			if (encrypt && Jiu.mm(this.q()) == 0) {
				encrypt = false;
			}

			Jih output = armor;
			JoP log = new JoP();
			JhJ encryptedPacket = new JhJ();
			Jhe protectedPacket = new Jhe();
			Jiv compressedPacket = new Jiv();
			if (encrypt) {
				log.M("Starting to encrypt, encryption algorithm is ");
				log.j(g());
				Dk(log.F());
				if (Pk) {
					protectedPacket.D(output);
					// R writes the key packets to the outer output before the encrypted packet
					// replaces it, so those packets come first. R also casts by Pk, just like this
					// branch.
					R(output, protectedPacket);
					output = protectedPacket;
				}
				else {
					encryptedPacket.D(output);
					R(output, encryptedPacket);
					output = encryptedPacket;
				}

			}

			if (compress) {
				log.M("Starting to compress, compression algorithm is ");
				log.j(a());
				Dk(log.F());
				compressedPacket.D(output);
				compressedPacket.w(kcj);
				compressedPacket.X(Jiu.mK(a()));
				DQ(compressedPacket);
				output = compressedPacket;
			}

			Joi keys = kbq;
			xe hasher = null;
			if (sign) {
				log.M("Starting one pass signature, signing algorithm is ");
				log.j(this.ar());
				Dk(log.F());
				byte hashId = Jiu.Yc(this.ar());
				if (!Jiu.Js(Jiu.X(), hashId)) {
					JoP error;
					error = new JoP();
					error.M("Unsupported signing algorithm: ");
					error.j(this.ar());
					error.j(".");
					throw new Jqo(126, error.F());
				}

				JoP onePassData = new JoP();
				Joi onePassPackets = new Joi();
				hasher = Jiu.P(hashId);
				// j runs once now for one-pass packets and again after the data for signatures,
				// with the same keys and hasher.
				j(hasher, keys, onePassPackets, true, false);
				DN(onePassPackets);
				JNh.a(onePassPackets, onePassData);
				output.Wp(onePassData.t(), onePassData.L());
			}

			Dk("Starting to write PGPLiteralDataPacket");
			JNL literal = new JNL();
			if (kdf.L() > 0) {
				literal.P(kdf.F());
			}
			else if (kbx.L() > 0) {
				Jiu.JJ(kbx.F(), kdf);
				literal.P(kdf.F());
			}

			literal.D(output);
			DQ(literal);
			int read = 0;
			byte[] buffer;
			buffer = new byte[131072];
			bool hasData = false;
			do {
				try {
					read = kca.T(buffer, 0, 131072);
				} catch (System.IO.IOException ex) {
					throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
				}

				if (read > 0) {
					if (!hasData) hasData = true;
					literal.Wp(buffer, read);
					if (sign) {
						try {
							Jiu.F(hasher, buffer, read);
						} catch (System.Security.Cryptography.CryptographicException ex) {
							throw new Jqo(ex);
						}

					}

				}

				lp(read);
			} while (!(read < 0));
			if (!kdb && !hasData) {
				throw new Jqo(141, Jiu.YP(141));
			}

			// The literal packet gets ld(false) before the signatures are written; the whole chain
			// gets output.ld(true) after them.
			literal.ld(false);
			Dk("Finished writing PGPLiteralDataPacket");
			if (sign) {
				log.M("Starting signing, signing algorithm is ");
				log.j(this.ar());
				Dk(log.F());
				JoP signatureData = new JoP();
				Joi signaturePackets = new Joi();
				j(hasher, keys, signaturePackets, false, true);
				DN(signaturePackets);
				JNh.a(signaturePackets, signatureData);
				output.Wp(signatureData.t(), signatureData.L());
				Dk("Finished signing");
			}

			output.ld(true);
			if (compress) {
				Dk("Finished compressing data");
			}

			if (encrypt) {
				Dk("Finished encrypting data");
			}

		}

	}
	/// <summary>
	/// If Jiu.mm(g()) is 0, nothing is written and the packet gets no key. Otherwise g fills
	/// keyPackets and sessionKey. The packets are written to output first, and then the same key
	/// and algorithm are set on the Jhe or JhJ packet.
	/// </summary>
	private void R(Jih output, JNK packet) {
		byte algorithm = Jiu.mm(g());
		if (algorithm != 0) {
			JoJ sessionKey;
			sessionKey = new JoJ();
			JoP data;
			Joi keyPackets;
			if (!Jiu.Js(Jiu.i(), algorithm)) {
				JoP error = new JoP();
				error.M("Unsupported symmetric algorithm: ");
				error.j(g());
				error.j(".");
				throw new Jqo(125, error.F());
			}

			keyPackets = new Joi();
			g(keyPackets, sessionKey);
			DN(keyPackets);
			data = new JoP();
			JNh.a(keyPackets, data);
			output.Wp(data.t(), data.L());
			if (Pk) {
				Jhe protectedPacket = (Jhe)packet;
				protectedPacket.V(sessionKey.i(), sessionKey.F(), algorithm);
			}
			else {
				JhJ encryptedPacket = (JhJ)packet;
				encryptedPacket.L(sessionKey.i(), sessionKey.F(), algorithm);
			}

		}

	}
	/// <summary>
	/// Writes a type-6 armor. Each chunk goes raw through armor.S. A second copy passes through
	/// Jiu.D and Jiu.j into canonical for hashing, with pending kept across chunks. On the final
	/// negative read, pending goes through Jiu.D and Jiu.o so its remainder is hashed too. The
	/// signature packets from j are then appended.
	/// </summary>
	private void Nr() {
		byte hashId = Jiu.Yc(this.ar());
		if (!Jiu.Js(Jiu.X(), hashId)) {
			JoP error = new JoP();
			error.M("Unsupported signing algorithm: ");
			error.j(this.ar());
			error.j(".");
			throw new Jqo(126, error.F());
		}

		Jid armor = new Jid();
		Dx(armor);
		armor.D(6);
		armor.n(this.ar());
		xe hasher;
		hasher = Jiu.P(hashId);
		armor.GG(kcb);
		Dk("Starting to write message");
		int read = 0;
		byte[] buffer;
		buffer = new byte[131072];
		bool hasData = false;
		JoP canonical, normalized, pending;
		canonical = new JoP();
		normalized = new JoP();
		pending = new JoP();
		do {
			try {
				read = kca.T(buffer, 0, 131072);
			} catch (System.IO.IOException ex) {
				throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
			}

			if (read > 0) {
				if (!hasData) hasData = true;
				armor.S(buffer, read, true);
				try {
					canonical.H();
					normalized.H();
					Jiu.D(buffer, read, normalized);
					Jiu.j(normalized.t(), normalized.L(), false, canonical, pending);
					Jiu.F(hasher, canonical.t(), canonical.L());
				} catch (System.Security.Cryptography.CryptographicException ex) {
					throw new Jqo(ex);
				}

			}
			else if (read < 0) {
				JoP rest;
				rest = new JoP();
				normalized.H();
				Jiu.D(pending.t(), pending.L(), normalized);
				Jiu.o(normalized, rest);
				if (rest.L() > 0) {
					try {
						Jiu.F(hasher, rest.t(), rest.L());
					} catch (System.Security.Cryptography.CryptographicException ex) {
						throw new Jqo(ex);
					}

				}

			}

			lp(read);
		} while (!(read < 0));
		if (!kdb && !hasData) {
			throw new Jqo(141, Jiu.YP(141));
		}

		Dk("Finished writing message");
		JoP log = new JoP();
		log.M("Starting signing, signing algorithm is ");
		log.j(this.ar());
		Dk(log.F());
		Joi keys = kbq;
		Joi signaturePackets = new Joi();
		j(hasher, keys, signaturePackets, false, true);
		Dk("Finished signing");
		JoP signatureData = new JoP();
		JNh.a(signaturePackets, signatureData);
		armor.Wp(signatureData.t(), signatureData.L());
		armor.ld(true);
	}
	/// <summary>
	/// Builds one-pass or signature packets for each key that has a secret part; exactly one flag
	/// must be set. Before each new one-pass packet is added, every earlier one in output gets
	/// NA(true), so with two keys the first is marked and the second is not. Each signature uses
	/// Jiu.B(hasher). If no key has a secret part, 120 is thrown.
	/// </summary>
	private void j(xe hasher, Joi keys, Joi output, bool onePass, bool signature) {
		if (!onePass && !signature) return;
		if (onePass & signature) throw new Jqo(508, "Should not happen!");
		byte hashId = Jiu.Yc(this.ar());
		int count = 0;
		for (int i = 0; i < keys.Count; i++) {
			Jig key = (Jig)keys[i];
			if (key.SecretKeyExists()) {
				count++;
				if (onePass) {
					JNi onePassPacket;
					for (int j = 0; j < output.Count; j++) {
						JNN packet = (JNN)output[j];
						if (packet.D() == 4) {
							JNi previous = (JNi)packet;
							previous.NA(true);
						}

					}

					onePassPacket = new JNi();
					key.i(hashId, onePassPacket, kde);
					output.Add(onePassPacket);
				}

				if (signature) {
					JKP signaturePacket = new JKP();
					xe copy = Jiu.B(hasher);
					key.PD(this);
					key.i(copy, hashId, signaturePacket, kde, Z);
					output.Add(signaturePacket);
				}

			}

		}

		if (count == 0) {
			throw new Jqo(120, "A signing key was not specified.");
		}

	}
}
}
