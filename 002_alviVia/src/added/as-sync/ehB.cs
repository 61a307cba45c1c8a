/*
 * Collects the bytes of one CMS ContentInfo, fed in chunks through Qm or given whole to w, and
 * parses it once Complete finds a whole outer TLV. Parse picks a branch by the content type OID
 * and fills wbp with an eKz, an ehP, an ehr or BouncyCastle's CompressedData, using Recipients,
 * Content, Signed and Identifies to copy out recipients, algorithms and signer certificates. Qm
 * and Parse share the growing buffer and the flag x; once x is set, further chunks are refused.
 * Non-empty content octets go to the optional sink after x is set.
 */
using System;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;

namespace alviVia
{
    /// <summary>
    /// Reads a CMS ContentInfo (DER or BER) that arrives in pieces (Qm) or whole (w). Once the structure is
    /// complete (x), its content is in wbp.A: enveloped data (eKz), authenticated enveloped data (ehP) or signed
    /// data (ehr); the content octets (the encrypted content, or the compressed data's zlib stream) go to the
    /// sink (eiY.We). The structure is handed on to BouncyCastle's ASN.1 reader.
    /// </summary>
    internal sealed class ehB
    {
        /// <summary>Whether the whole structure has been read.</summary>
        public bool x;
        /// <summary>The content info read: its type I and content A.</summary>
        public Info wbp = new Info();

        /// <summary>
        /// Null when built with the parameterless constructor; Parse then fills wbp but hands the
        /// content octets to no one.
        /// </summary>
        private readonly eiY sink;
        /// <summary>
        /// Holds every chunk Qm has taken so far, and each call re-tests the whole buffer from its
        /// start, so a structure split over many chunks is found complete as soon as its last byte
        /// arrives.
        /// </summary>
        private readonly MemoryStream data = new MemoryStream();

        internal sealed class Info
        {
            public edL.Oid I;
            public object A;
        }

        public ehB()
        {
        }

        public ehB(eiY sink)
        {
            this.sink = sink;
        }

        /// <summary>Takes the bytes from offset on; returns how many were taken (all of them, until the structure is complete).</summary>
        public int Qm(byte[] bytes, int offset)
        {
            // After a successful parse, further input is refused by reporting zero bytes taken.
            if (x) return 0;
            data.Write(bytes, offset, bytes.Length - offset);
            // GetBuffer returns the stream's backing array, which can be longer than what was
            // written, so the written length goes with it; only a complete structure is copied out
            // with ToArray and parsed. A parse error propagates and leaves x false.
            if (Complete(data.GetBuffer(), (int)data.Length)) Parse(data.ToArray());
            return bytes.Length - offset;
        }

        /// <summary>Reads a whole structure.</summary>
        public void w(byte[] bytes)
        {
            // Unlike Qm, an incomplete buffer is an error (447) here rather than a reason to wait
            // for more.
            if (!Complete(bytes, bytes.Length)) throw new ewr(447, "Missing data.");
            Parse(bytes);
        }

        /// <summary>Whether the buffer holds a whole TLV: a definite length that is all there, or indefinite-length content that parses.</summary>
        private static bool Complete(byte[] buffer, int length)
        {
            // The tag is taken as the single byte at index 0 and the length octets start at index
            // 1, so fewer than two bytes can never be complete.
            if (length < 2) return false;
            int pos = 1;
            int first = buffer[pos++];
            // 0x80 is the indefinite-length form: the content ends with two zero end-of-contents
            // octets, but zeros can also occur inside it, so a trial parse decides and any
            // exception means more data is needed.
            if (first == 0x80)
            {
                if (buffer[length - 1] != 0 || buffer[length - 2] != 0) return false;
                try
                {
                    new Asn1InputStream(new MemoryStream(buffer, 0, length, false)).ReadObject();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            // Short form: the byte itself is the content length, e.g. 0x45 means 69 content bytes
            // after the two-byte header.
            long size = first;
            // Long form: the low seven bits count the length octets that follow, read big-endian.
            // Example: 30 82 01 F4 gives count 2, size 0x01F4 = 500 and pos 4, so 504 bytes are
            // needed.
            if (first > 0x80)
            {
                int count = first & 0x7F;
                if (length < pos + count) return false;
                size = 0;
                for (int i = 0; i < count; i++) size = (size << 8) | buffer[pos++];
            }
            // Extra bytes after the structure still count as complete; the reader takes only the
            // first object.
            return length >= pos + size;
        }

        private void Parse(byte[] bytes)
        {
            Asn1Object root;
            try
            {
                // Any decoding failure becomes the engine's error 10193, carrying the library's
                // message.
                root = new Asn1InputStream(bytes).ReadObject();
            }
            catch (Exception ex)
            {
                throw new ewr(ex, 10193, "Invalid CMS data: " + ex.Message);
            }
            ContentInfo info = ContentInfo.GetInstance(root);
            wbp.I = new edL.Oid(info.ContentType);
            byte[] octets = null;
            switch (info.ContentType.Id)
            {
                // envelopedData: key-transport recipients and the encryption algorithm go into an
                // eKz, and the encrypted content becomes the octets for the sink.
                case "1.2.840.113549.1.7.3":
                    {
                        EnvelopedData enveloped = EnvelopedData.GetInstance(info.Content);
                        eKz result = new eKz();
                        Recipients(enveloped.RecipientInfos, result);
                        octets = Content(enveloped.EncryptedContentInfo, result);
                        wbp.A = result;
                        break;
                    }
                // authEnvelopedData: read like enveloped data, into an ehP, plus the optional
                // authenticated attributes and the MAC.
                case "1.2.840.113549.1.9.16.1.23":
                    {
                        AuthEnvelopedData enveloped = AuthEnvelopedData.GetInstance(info.Content);
                        ehP result = new ehP();
                        Recipients(enveloped.RecipientInfos, result);
                        octets = Content(enveloped.AuthEncryptedContentInfo, result);
                        if (enveloped.AuthAttrs != null)
                        {
                            // The attributes come back re-encoded as a DER SET. Its header is
                            // split off and its first byte replaced by 0xA1, the constructed
                            // context tag [1] they carry inside AuthEnvelopedData. Example: 31 0A
                            // and ten bytes give head A1 0A and a ten-byte body.
                            byte[] contents = enveloped.AuthAttrs.GetDerEncoded();
                            int header = HeaderLength(contents);
                            byte[] head = new byte[header];
                            Array.Copy(contents, head, header);
                            head[0] = 0xA1;
                            byte[] body = new byte[contents.Length - header];
                            Array.Copy(contents, header, body, 0, body.Length);
                            result.a = new edL.Tagged(head, body);
                        }
                        result.e = new edL(enveloped.Mac);
                        wbp.A = result;
                        break;
                    }
                // compressedData: the BouncyCastle structure itself is kept, and the encapsulated
                // octets go to the sink; they are empty when absent or not an octet string.
                case "1.2.840.113549.1.9.16.1.9":
                    {
                        CompressedData compressed = CompressedData.GetInstance(info.Content);
                        Asn1OctetString inner = compressed.EncapContentInfo.Content as Asn1OctetString;
                        octets = inner == null ? new byte[0] : inner.GetOctets();
                        wbp.A = compressed;
                        break;
                    }
                // signedData: only signers and their certificates are read, and octets stays null,
                // so the sink is not called.
                case "1.2.840.113549.1.7.2":
                    wbp.A = Signed(SignedData.GetInstance(info.Content));
                    break;
                default:
                    throw new ewr(10193, "Unsupported CMS content type " + info.ContentType.Id + ".");
            }
            // x is set before the sink is called, so an exception from the sink still leaves the
            // structure marked as read and Qm refuses more input.
            x = true;
            if (sink != null && octets != null && octets.Length > 0) sink.We(octets, 0, octets.Length);
        }

        private static int HeaderLength(byte[] der)
        {
            // der[1] is the first length octet: below 0x80 it is the length itself and the header
            // is two bytes; otherwise its low bits count further length octets, e.g. 0x81 gives 3
            // and 0x82 gives 4.
            int first = der[1];
            return first < 0x80 ? 2 : 2 + (first & 0x7F);
        }

        /// <summary>
        /// Takes an eKz so that ehP, which extends it, is filled the same way.
        /// </summary>
        private static void Recipients(Asn1Set infos, eKz result)
        {
            foreach (Asn1Encodable item in infos)
            {
                RecipientInfo info = RecipientInfo.GetInstance(item);
                KeyTransRecipientInfo transport = info.Info as KeyTransRecipientInfo;
                // Only key-transport recipients are copied; every other recipient kind is skipped
                // without error, so t may stay empty.
                if (transport == null) continue;
                eKo recipient = new eKo();
                recipient.d.v = transport.Version.IntValueExact;
                RecipientIdentifier id = transport.RecipientIdentifier;
                // A tagged identifier is the [0] subject key identifier, kept in j; otherwise
                // issuer and serial number are kept in k.
                if (id.IsTagged)
                {
                    recipient.j.v = Asn1OctetString.GetInstance((Asn1TaggedObject)id.ID, false).GetOctets();
                }
                else
                {
                    IssuerAndSerialNumber issuer = IssuerAndSerialNumber.GetInstance(id.ID);
                    recipient.k.Y = new edL.Name(issuer.Name);
                    recipient.k.k = new edL(issuer.SerialNumber);
                }
                recipient.s = new edL.Alg(transport.KeyEncryptionAlgorithm);
                recipient.B = new edL(transport.EncryptedKey);
                result.t.Add(recipient);
            }
        }

        private static byte[] Content(EncryptedContentInfo content, eKz result)
        {
            result.h.I = new edL.Oid(content.ContentType);
            result.h.wbo = new edL.Alg(content.ContentEncryptionAlgorithm);
            // Absent (detached) encrypted content yields an empty array, which Parse does not pass
            // to the sink.
            return content.EncryptedContent == null ? new byte[0] : content.EncryptedContent.GetOctets();
        }

        private static ehr Signed(SignedData signed)
        {
            ehr result = new ehr();
            foreach (Asn1Encodable item in signed.SignerInfos)
            {
                SignerInfo info = SignerInfo.GetInstance(item);
                ehu signer = new ehu();
                if (signed.Certificates != null)
                {
                    foreach (Asn1Encodable entry in signed.Certificates)
                    {
                        // Only certificate entries that are plain sequences are tried; tagged
                        // alternatives in the set are skipped.
                        X509CertificateStructure cert = entry.ToAsn1Object() is Asn1Sequence ? X509CertificateStructure.GetInstance(entry) : null;
                        // The first matching certificate is kept; a signer with no match is still
                        // added, its v left null.
                        if (cert != null && Identifies(info.SignerID, cert))
                        {
                            signer.v = new edL(cert);
                            break;
                        }
                    }
                }
                result.e.Add(signer);
            }
            return result;
        }

        private static bool Identifies(SignerIdentifier id, X509CertificateStructure cert)
        {
            if (id.IsTagged)
            {
                byte[] wanted = Asn1OctetString.GetInstance((Asn1TaggedObject)id.ID, false).GetOctets();
                // For a key-identifier signer, a certificate with no extensions or no subject key
                // identifier extension never matches.
                X509Extension ski = cert.TbsCertificate.Extensions == null ? null : cert.TbsCertificate.Extensions.GetExtension(X509Extensions.SubjectKeyIdentifier);
                return ski != null && Org.BouncyCastle.Utilities.Arrays.AreEqual(wanted, Asn1OctetString.GetInstance(ski.GetParsedValue()).GetOctets());
            }
            IssuerAndSerialNumber issuer = IssuerAndSerialNumber.GetInstance(id.ID);
            // Issuer names are compared with Equivalent, serial numbers by value.
            return issuer.Name.Equivalent(cert.Issuer) && issuer.SerialNumber.Value.Equals(cert.SerialNumber.Value);
        }
    }
}
