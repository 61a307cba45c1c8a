/*
 * Verifies signatures over signed data and routes incoming messages to the right check. DU handles
 * a clear-signed body read through a Jid reader, while VerifyDetachedSignatureAsync checks a
 * detached signature against data streamed from kca. NS is the entry point for input: it chooses
 * the detached route when kce holds data and c is 6 or 7, otherwise reads kca, unwraps ASCII armor
 * and dispatches by armor type. Both checking paths hash the signed data while copying the raw
 * bytes to kcb, then parse the signature packets. VerifySignatureAsync reduces one check to a
 * status from 0 to 3 and reports it through nP.
 */
namespace alviVia {
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Threading.Tasks;

    internal sealed partial class Jix : Jia, Jii, JiN {

        /// <summary>
        /// Builds one hasher per hash name, feeds them the canonicalized body, then parses the
        /// trailing signature packets and passes every signature, with all hashers and names, to o.
        /// </summary>
        internal async Task DU(Jid reader) {
            JoP message = new JoP();
            JoP hashHeader = new JoP();
            hashHeader.M(reader.R());
            Joi hashers = new Joi();
            JoP hashNames = new JoP();
            if (hashHeader.L() > 0) {
                int end = 0;
                int start = 0;
                JoP name = new JoP();
                do {
                    start = end;
                    // Splits the header on commas: for "ab,cd" (length 5), the first pass finds
                    // end 2 and takes "ab", and end becomes 3; the second finds no comma, so end
                    // becomes 5 and "cd" is taken; end then becomes 6 and the loop stops. A
                    // trailing comma yields one more, empty, name.
                    end = hashHeader.QG(",", start);
                    end = end < 0 ? hashHeader.L() : end;
                    name.t(hashHeader.wT(start), end - start);
                    name.g();
                    hashNames.S(Jiu.Yc(name.F()));
                    xe hasher = Jiu.P(Jiu.Yc(name.F()));
                    hashers.Add(hasher);
                    end++;
                } while (!(end > hashHeader.L()));
            } else {
                // With no hash header, a hasher is created for every name Jiu.X() returns.
                for (int i = 0; i < Jiu.X().Length; i++) {
                    hashNames.S(Jiu.X()[i]);
                    xe hasher = Jiu.P(Jiu.X()[i]);
                    hashers.Add(hasher);
                }
            }

            byte[] buffer = new byte[131072];
            JoP canonical = new JoP();
            JoP pending = new JoP();
            int count = 0;
            do {
                try {
                    // A count of zero keeps the loop going; only a negative count ends the body.
                    count = await reader.P(buffer, 131072, true);
                    if (count > 0) {
                        // canonical is cleared for each chunk so the hashers see only this chunk's
                        // output, while pending carries leftover bytes into the next call to
                        // Jiu.j.
                        canonical.H();
                        Jiu.j(buffer, count, false, canonical, pending);
                        for (int i = 0; i < hashers.Count; i++) {
                            xe hasher = (xe)hashers[i];
                            Jiu.o(hasher, canonical.t(), 0, canonical.L());
                        }
                        // The raw chunk, not the canonical form, is what gets written to kcb.
                        await kcb.Al(buffer, 0, count);
                    } else {
                        JoP rest = new JoP();
                        // On a non-positive count, bytes still held in pending are flushed into
                        // rest and hashed, so the end of the body is counted.
                        Jiu.o(pending, rest);
                        if (rest.L() > 0) {
                            for (int i = 0; i < hashers.Count; i++) {
                                xe hasher = (xe)hashers[i];
                                Jiu.F(hasher, rest.t(), rest.L());
                            }
                        }
                    }
                } catch (IOException ex) {
                    throw new Jqo(ex, 116, "Error writing data.");
                } catch (CryptographicException ex) {
                    throw new Jqo(ex);
                }
            } while (!(count < 0));

            JoP signatureData = new JoP();
            do {
                // Second pass with the flag false collects what follows the body, the signature
                // block, until a negative count.
                count = await reader.P(buffer, 131072, false);
                if (count > 0) {
                    signatureData.B(buffer, count);
                }
            } while (!(count < 0));

            Joi packets = new Joi();
            JNh.k(packets, signatureData.t(), signatureData.L());
            message.M("Packets in clear signature: count = ");
            message.L(packets.Count);
            Da(message.F());
            DN(packets);
            for (int i = 0; i < packets.Count; i++) {
                JNN packet = (JNN)packets[i];
                // Only packets whose D() is 2 are treated as signatures; all others are skipped.
                if (packet.D() == 2) {
                    JKP signature = (JKP)(object)packet;
                    await o(signature, hashNames, hashers);
                }
            }
        }

        /// <summary>
        /// Status is 0 when verified, 1 when verification fails, 2 when no key is found, and 3 when
        /// verification succeeds and the key info's Ns check on the key id is also true.
        /// </summary>
        internal async Task VerifySignatureAsync(JKP signature, xe hasher) {
            JoP keyId = new JoP();
            Jiu.i(signature.fe(), 8, keyId);
            B(keyId.F(), Jiu.mr(signature.C()), Jiu.mQ(signature.n()));
            int status = 2;
            Jig key = await Dv(keyId.F());
            if (key != null) {
                bool verified = await key.j(signature, keyId.F(), hasher);
                status = verified ? 0 : 1;
                // Ns is queried only after a successful check, so status 3 can replace only status
                // 0.
                bool flagged = verified;
                if (flagged) {
                    JNw keyInfo = await key.PublicKeyPartAsync();
                    flagged = keyInfo.Ns(keyId.F());
                }
                if (flagged) status = 3;
            }
            // When e is set, a missing key or failed check throws; statuses 0 and 3 never throw
            // and go on to nP.
            if (e) {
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
        /// Parses the signature packets first so that every hasher exists before any data is read.
        /// </summary>
        internal async Task VerifyDetachedSignatureAsync(byte[] data, int length) {
            Joi packets = new Joi();
            JoP message = new JoP();
            JNh.k(packets, data, length);
            message.M("Packets in detached signature: count = ");
            message.L(packets.Count);
            Da(message.F());
            DN(packets);
            Joi hashers = new Joi();
            for (int i = 0; i < packets.Count; i++) {
                JNN packet = (JNN)packets[i];
                if (packet.D() == 2) {
                    JKP signature = (JKP)(object)packet;
                    // One hasher per signature packet, in packet order, chosen by that signature's
                    // C() value.
                    xe hasher = Jiu.P(signature.C());
                    hashers.Add(hasher);
                }
            }

            try {
                byte[] buffer = new byte[131072];
                bool hasData = false;
                int count;
                while ((count = await kca.WG(buffer)) > 0) {
                    hasData = true;
                    for (int i = 0; i < hashers.Count; i++) {
                        xe hasher = (xe)hashers[i];
                        // Detached data is hashed as raw bytes, with no canonical conversion as in
                        // DU.
                        Jiu.o(hasher, buffer, 0, count);
                    }
                    await kcb.Al(buffer, 0, count);
                    lp(count);
                }
                // Empty input is an error (141) unless kdb is set.
                if (!kdb && !hasData) {
                    throw new Jqo(141, Jiu.YP(141));
                }
            } catch (IOException ex) {
                throw new Jqo(115, "An I/O exception has occurred: " + Jqo.B(ex));
            } catch (CryptographicException ex) {
                throw new Jqo(ex);
            }

            // Signatures are paired with hashers by walking the packets with the same D() == 2
            // filter, so the nth signature gets the nth hasher.
            int hasherIndex = 0;
            for (int i = 0; i < packets.Count; i++) {
                JNN packet = (JNN)packets[i];
                if (packet.D() == 2) {
                    JKP signature = (JKP)(object)packet;
                    xe hasher = (xe)hashers[hasherIndex++];
                    await VerifySignatureAsync(signature, hasher);
                }
            }
        }

        internal async Task NS() {
            JoP data = new JoP();
            bool detached = false;
            // The detached route needs non-empty kce and c of 6 or 7.
            if ((kce != null && kce.L() > 0) && (c == 6 || c == 7)) {
                detached = true;
                Dk("Detached signature specified, starting to verify detached signature");
                // When Jiu.YS accepts kce's text, that text is used to load content through Jiu.q,
                // and the content replaces kce.
                if (Jiu.YS(kce.F())) {
                    JoP fileData = new JoP();
                    fileData.M("Read deatched signature data from: \"");
                    fileData.o(kce.F(), kce.L());
                    fileData.j("\"");
                    Dk(fileData.F());
                    // The log buffer is cleared so it can receive the loaded data.
                    fileData.H();
                    await Jiu.q(kce.F(), fileData);
                    kce.wb(fileData);
                }
                data.wb(kce);
                // kce is emptied after its content moves into data.
                kce.H();
            } else {
                await nx(kca, data);
                if (!kdb && !(data.L() > 0)) {
                    throw new Jqo(141, Jiu.YP(141));
                }
            }

            // With kdb set, empty input ends here without an error.
            if (!(data.L() > 0)) return;
            kbr.Clear();
            if (Jiu.YO(data.t()[0])) {
                Jid armor = new Jid();
                Dk("Message is ASCII armored, starting to decode ASCII armor");
                armor.C(data, false);
                // data is replaced by the decoded armor content, and the armor headers are copied
                // into kbr.
                data.V(armor.q(), armor.n());
                for (int i = 0; i < armor.g(); i++) {
                    kbr.Add(new hw(armor.w(i), armor.B(i)));
                }
                // Armor type 6 is handed to n and decoding stops.
                if (armor.V() == 6) {
                    await n(armor.X(), armor.q(), armor.n());
                    return;
                }
                if (armor.V() == 5) {
                    if (detached) {
                        await VerifyDetachedSignatureAsync(armor.q(), armor.n());
                        return;
                    }
                    // Armor type 5 without a detached signature only logs a warning and falls
                    // through to packet decoding.
                    Dk("Warning: Not a signed message.");
                }
                // When kdd is 0, O is set if any armor header contains "PGP Command Line", and
                // cleared otherwise.
                if (kdd == 0) {
                    O = false;
                    int headerCount = armor.g();
                    for (int i = 0; i < headerCount; i++) {
                        JoP header = new JoP();
                        header.M(armor.B(i));
                        if (!(header.wc("PGP Command Line") < 0)) {
                            O = true;
                            Da("Found special Version header, will recursive decode the message.");
                            break;
                        }
                    }
                }
            } else if (detached) {
                // A binary detached signature is checked here, and decoding ends after the check.
                await VerifyDetachedSignatureAsync(data.t(), data.L());
                return;
            }

            Joi packets = new Joi();
            JNh.k(packets, data.t(), data.L());
            Dk("Starting to decode packets");
            DN(packets);
            // The boolean flags passed to P are derived from c: 8, then 5 or 7, then 6 or 7.
            await P(packets, c == 8, c == 5 || c == 7, c == 6 || c == 7);
            Dk("Finished decoding packets");
        }
    }
}
