/*
 * Turns the input read from kca into a PGP-style message, following the log text. Nk hands off to
 * NJ for a clear signature or to Nd when kbs is set. Otherwise it builds a chain of writers around
 * a Jid output: an optional encryptor keyed by B, an optional compressor, then a literal-data
 * writer. Each layer wraps the current target. The input is read in 128 KiB chunks until a read
 * returns a negative count. Each chunk is written to the innermost layer and, when signing, added
 * to one hash. a turns that hash into one-pass or trailing signature packets, one for each key
 * that has a secret key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed partial class Jix : Jia, Jii, JiN
	{
		private async Task Nk()
		{
			// Mode c of 3 or 4 signs and 2 or 4 encrypts, so 4 both signs and encrypts.
			bool sign = c == 3 || c == 4;
			// The clear-signature flag wins over kbs, and that path skips compression and
			// encryption.
			if (sign && kbt)
			{
				Dk("Clear signature selected, encryption and compression will be ignored");
				await NJ();
				return;
			}
			if (sign && kbs)
			{
				await Nd();
				return;
			}
			Jid output = new Jid();
			Dx(output);
			output.k(kdc);
			output.D(M() ? 0 : 99);
			await output.Gw(kcb);
			bool compress = Jiu.mK(a()) != 0;
			bool encrypt = c == 2 || c == 4;
			// Encryption is dropped without an error when Jiu.mm(q()) gives 0.
			if (encrypt && Jiu.mm(q()) == 0)
			{
				encrypt = false;
			}
			// target always holds the last wrapper added, so the chain runs output, then
			// encryptor, then compressor. Bytes written later flow inward through every enabled
			// layer.
			Jih target = output;
			JoP log = new JoP();
			JhJ encryptor = new JhJ();
			Jhe protectedEncryptor = new Jhe();
			Jiv compressor = new Jiv();
			if (encrypt)
			{
				log.M("Starting to encrypt, encryption algorithm is ");
				log.j(g());
				Dk(log.F());
				// B casts its encryptor by the same Pk test, so the instance chosen here must
				// match it.
				if (Pk)
				{
					protectedEncryptor.D(target);
					// B is called before target is swapped, so its session-key packets land on the
					// unencrypted layer ahead of the encrypted data.
					await B(target, protectedEncryptor);
					target = protectedEncryptor;
				}
				else
				{
					encryptor.D(target);
					await B(target, encryptor);
					target = encryptor;
				}
			}
			if (compress)
			{
				log.M("Starting to compress, compression algorithm is ");
				log.j(a());
				Dk(log.F());
				compressor.D(target);
				compressor.w(kcj);
				compressor.X(Jiu.mK(a()));
				DQ(compressor);
				target = compressor;
			}
			Joi signingKeys = kbq;
			xe hash = null;
			if (sign)
			{
				log.M("Starting one pass signature, signing algorithm is ");
				log.j(ar());
				Dk(log.F());
				// The algorithm is checked before any one-pass packet is written, and an
				// unsupported one raises Jqo 126.
				byte hashAlgorithm = Jiu.Yc(ar());
				if (!Jiu.Js(Jiu.X(), hashAlgorithm))
				{
					JoP message = new JoP();
					message.M("Unsupported signing algorithm: ");
					message.j(ar());
					message.j(".");
					throw new Jqo(126, message.F());
				}
				JoP onePassBuffer = new JoP();
				Joi onePassPackets = new Joi();
				// One hash gathers every chunk. a copies it for each key, so all keys sign the
				// same digest state.
				hash = Jiu.P(hashAlgorithm);
				await a(hash, signingKeys, onePassPackets, true, false);
				DN(onePassPackets);
				JNh.a(onePassPackets, onePassBuffer);
				await target.Wh(onePassBuffer.t(), onePassBuffer.L());
			}
			Dk("Starting to write PGPLiteralDataPacket");
			JNL literal = new JNL();
			// kdf takes precedence. If it is empty, it is filled from kbx. If both are empty, P is
			// never called.
			if (kdf.L() > 0)
			{
				literal.P(kdf.F());
			}
			else if (kbx.L() > 0)
			{
				Jiu.JJ(kbx.F(), kdf);
				literal.P(kdf.F());
			}
			literal.D(target);
			DQ(literal);
			int read = 0;
			// 131072 bytes is 128 KiB per read.
			byte[] buffer = new byte[131072];
			bool hasData = false;
			while (true)
			{
				try
				{
					// Only IOException is wrapped, as code 115. Other exceptions pass through
					// unchanged.
					read = await kca.k(buffer, 0, 131072);
				}
				catch (IOException ex)
				{
					throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
				}
				if (read > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					await literal.Wh(buffer, read);
					if (sign)
					{
						try
						{
							Jiu.F(hash, buffer, read);
						}
						catch (CryptographicException ex)
						{
							throw new Jqo(ex);
						}
					}
				}
				// lp sees every read value, including 0 and the final negative one, before the
				// exit test. A read of 0 just loops again.
				lp(read);
				if (read < 0)
				{
					break;
				}
			}
			// Empty input fails with code 141 unless kdb is set.
			if (!kdb && !hasData)
			{
				throw new Jqo(141, Jiu.YP(141));
			}
			// The literal writer is finished first, so the signature packets follow it inside the
			// same compressed or encrypted layer.
			await literal.lG(false);
			Dk("Finished writing PGPLiteralDataPacket");
			if (sign)
			{
				log.M("Starting signing, signing algorithm is ");
				log.j(ar());
				Dk(log.F());
				JoP signatureBuffer = new JoP();
				Joi signaturePackets = new Joi();
				await a(hash, signingKeys, signaturePackets, false, true);
				DN(signaturePackets);
				JNh.a(signaturePackets, signatureBuffer);
				await target.Wh(signatureBuffer.t(), signatureBuffer.L());
				Dk("Finished signing");
			}
			// Only the last-assigned layer gets lG(true). The inner layers are not called directly
			// here.
			await target.lG(true);
			if (compress)
			{
				Dk("Finished compressing data");
			}
			if (encrypt)
			{
				Dk("Finished encrypting data");
			}
		}

		/// <summary>
		/// Writes the session-key packets to output, then keys the encryptor with the session key
		/// and algorithm. If Jiu.mm(g()) is 0, it writes nothing and keys nothing.
		/// </summary>
		private async Task B(Jih output, JNK encryptor)
		{
			byte algorithm = Jiu.mm(g());
			if (algorithm == 0)
			{
				return;
			}
			if (!Jiu.Js(Jiu.i(), algorithm))
			{
				JoP message = new JoP();
				message.M("Unsupported symmetric algorithm: ");
				message.j(g());
				message.j(".");
				throw new Jqo(125, message.F());
			}
			JoJ sessionKey = new JoJ();
			Joi packets = new Joi();
			// H fills both the packet list and sessionKey. DN then runs before JNh.a serializes
			// the list.
			await H(packets, sessionKey);
			DN(packets);
			JoP buffer = new JoP();
			JNh.a(packets, buffer);
			await output.Wh(buffer.t(), buffer.L());
			if (Pk)
			{
				Jhe protectedEncryptor = (Jhe)encryptor;
				protectedEncryptor.V(sessionKey.i(), sessionKey.F(), algorithm);
			}
			else
			{
				JhJ plainEncryptor = (JhJ)encryptor;
				plainEncryptor.L(sessionKey.i(), sessionKey.F(), algorithm);
			}
		}

		/// <summary>
		/// Clear-signature path: raw chunks go straight to output.Y, while a decoded and
		/// transformed copy feeds the hash. There is no compression, no encryption and no one-pass
		/// packet.
		/// </summary>
		private async Task NJ()
		{
			byte hashAlgorithm = Jiu.Yc(ar());
			if (!Jiu.Js(Jiu.X(), hashAlgorithm))
			{
				JoP message = new JoP();
				message.M("Unsupported signing algorithm: ");
				message.j(ar());
				message.j(".");
				throw new Jqo(126, message.F());
			}
			Jid output = new Jid();
			Dx(output);
			output.D(6);
			output.n(ar());
			xe hash = Jiu.P(hashAlgorithm);
			await output.Gw(kcb);
			Dk("Starting to write message");
			int read = 0;
			byte[] buffer = new byte[131072];
			bool hasData = false;
			JoP signedText = new JoP();
			JoP decoded = new JoP();
			JoP remainder = new JoP();
			while (true)
			{
				try
				{
					read = await kca.k(buffer, 0, 131072);
				}
				catch (IOException ex)
				{
					throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
				}
				if (read > 0)
				{
					if (!hasData)
					{
						hasData = true;
					}
					await output.Y(buffer, read, true);
					try
					{
						// remainder is not reset here, so whatever Jiu.j leaves in it carries into
						// the next chunk. At end of input it is decoded and hashed.
						signedText.H();
						decoded.H();
						Jiu.D(buffer, read, decoded);
						Jiu.j(decoded.t(), decoded.L(), false, signedText, remainder);
						Jiu.F(hash, signedText.t(), signedText.L());
					}
					catch (CryptographicException ex)
					{
						throw new Jqo(ex);
					}
				}
				else if (read < 0)
				{
					// On the terminal negative read, the leftover remainder is decoded and passed
					// through Jiu.o, and it is hashed only if bytes remain.
					JoP rest = new JoP();
					decoded.H();
					Jiu.D(remainder.t(), remainder.L(), decoded);
					Jiu.o(decoded, rest);
					if (rest.L() > 0)
					{
						try
						{
							Jiu.F(hash, rest.t(), rest.L());
						}
						catch (CryptographicException ex)
						{
							throw new Jqo(ex);
						}
					}
				}
				lp(read);
				if (read < 0)
				{
					break;
				}
			}
			if (!kdb && !hasData)
			{
				throw new Jqo(141, Jiu.YP(141));
			}
			Dk("Finished writing message");
			JoP log = new JoP();
			log.M("Starting signing, signing algorithm is ");
			log.j(ar());
			Dk(log.F());
			Joi signingKeys = kbq;
			Joi signaturePackets = new Joi();
			await a(hash, signingKeys, signaturePackets, false, true);
			Dk("Finished signing");
			JoP signatureBuffer = new JoP();
			JNh.a(signaturePackets, signatureBuffer);
			await output.Wh(signatureBuffer.t(), signatureBuffer.L());
			await output.lG(true);
		}

		/// <summary>
		/// Exactly one of onePass and signature should be set. Neither returns with no packets, and
		/// both throws Jqo 508.
		/// </summary>
		private async Task a(xe hash, Joi signingKeys, Joi packets, bool onePass, bool signature)
		{
			if (!onePass && !signature)
			{
				return;
			}
			if (onePass & signature)
			{
				throw new Jqo(508, "Should not happen!");
			}
			byte hashAlgorithm = Jiu.Yc(ar());
			int usedKeys = 0;
			for (int i = 0; i < signingKeys.Count; ++i)
			{
				Jig key = (Jig)signingKeys[i];
				// Keys without a secret key are skipped and not counted. If none qualify, Jqo 120
				// follows the loop.
				if (!key.SecretKeyExists())
				{
					continue;
				}
				usedKeys++;
				if (onePass)
				{
					// Every earlier packet with D() of 4 gets NA(true) before the new one is
					// added. With keys A and B, the list ends as [A marked, B unmarked].
					for (int j = 0; j < packets.Count; ++j)
					{
						JNN packet = (JNN)packets[j];
						if (packet.D() == 4)
						{
							JNi previous = (JNi)packet;
							previous.NA(true);
						}
					}
					JNi onePassPacket = new JNi();
					await key.E(hashAlgorithm, onePassPacket, kde);
					packets.Add(onePassPacket);
				}
				if (signature)
				{
					JKP signaturePacket = new JKP();
					// Each key signs its own copy, and the shared hash object itself is never
					// passed to S.
					xe hashCopy = Jiu.B(hash);
					key.PD(this);
					await key.S(hashCopy, hashAlgorithm, signaturePacket, kde, Z);
					packets.Add(signaturePacket);
				}
			}
			if (usedKeys == 0)
			{
				throw new Jqo(120, "A signing key was not specified.");
			}
		}
	}
}
