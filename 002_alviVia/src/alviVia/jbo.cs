/*
 * Holds the settings of an OFTP client engine and turns them into outgoing and incoming protocol
 * data. Certificates sit in numbered slots, and the index in iia or iid picks which slot the
 * paired get and set methods use. Feature flags such as secure authentication, signed receipts and
 * file security count only when the version in iie is 3 or more. JC checks those prerequisites,
 * and OP copies the current settings into the ijv start-file record. OV reads a received negative
 * response from ihv and always ends by throwing.
 */
using alviVia;
 using System;
 using System.IO;

namespace alviVia
{
    internal sealed partial class AsyncOftpClientEngine : Sz
    {


        // Fields
        private byte[] ihv = JY.bil;

        private byte[] ihw = new byte[4];
        private int ihx = 0;
        private int ihy = 0;
        private int ihz = 0;
        private int f = 0;
        private int iia = 0;
        private int iib = 0;
        private int iic = 0;
        private int iid = 0;
        private int e = 0;
        /// <summary>
        /// Protocol version; every check below treats a value under 3 as not supporting the version
        /// 2.0 features, and bf resets it to 3.
        /// </summary>
        private int iie = 3;
        private int y = 0;
        private bool iif = false;
        private bool l = false;
        private bool OFd = false;
        private bool iig = false;
        private bool iih = false;
        private bool iii = false;
        private bool iij = false;
        private bool iik = true;
        private bool iil = true;
        private bool iim = true;
        private bool r = false;
        private bool iin = true;
        private bool iio = true;
        private bool iip = true;
        private bool J = true;
        private bool c = false;
        /// <summary>
        /// When true, OE compares ijw.D() with F so that JC can skip its receipt and file-security
        /// checks.
        /// </summary>
        private bool iiq = true;
        private bool iir = false;
        /// <summary>
        /// Date pattern that Ej uses to format the date in iju.
        /// </summary>
        private string iis = "MM/dd/yyyy HH:mm:ss";
        private string F = "";
        private string iit = "";
        private string iiu = "";
        private string iiv = "";
        private string iiw = "";
        private string h = "http://www.odette.org/TSL/TSL_OFTP2.XML";
        private string iix = ".";
        private string[] A = new string[1];
        private string iiy = "";
        private string iiz = "";
        private string ija = "";
        private string ijb = "";
        private int ijc = 0;
        private int ijd = 0;
        private int ije = 0;
        private int ijf = 0;
        private int ijg = 0;
        private long ijh = 0L;
        private long iji = 0L;
        private JaJ ijj = null;
        private No ijk = null;
        private No ijl = null;
        private No ijm = null;
        private No ijn = null;
        private No ijo = null;
        private No p = null;
        private No ijp = null;
        private No ijq = null;
        private No ijr = null;
        private No ijs = null;
        private No ijt = null;
        private NC iju = null;
        private string Y = "";
        private JBz ijv = new JBz();
        private JBz Q = new JBz();
        private JMP ijw = new JMP();
        private JMP ijx = new JMP();
        private JMe ijy = new JMe();
        private JMe ijz = new JMe();
        private JMJ s = new JMJ();
        private Joi ika = new Joi();
        private string TFd = "";

        private string ikb = "";
        private int ikc = 0;

        private int ikd = 8;
        private string ike = "*";
        private string ikf = "%VirtualFileName%";
        private bool ikg = false;
        private string ikh = "";
        private string iki = "";
        private bool ikj = false;
        private int ikk = 1;
        private Jgx ikl = null;

        // Constructors
        public AsyncOftpClientEngine(object owner, object context) : base(owner, context)
        {

            // The owner is cached only when it is a Jgx; otherwise ikl stays null here.
            if (owner is Jgx)
            {
                ikl = (Jgx)owner;
            }
            // Runs after ikl is set; bf does not touch ikl, so the cached owner survives the
            // reset.
            bf();
        }
        // Methods
        public override void G(object owner)
        {
            // Re-caching before base.G keeps ikl in step with the new owner; a non-Jgx owner
            // leaves the previous ikl in place.
            if (owner is Jgx)
            {
                ikl = (Jgx)owner;
            }
            base.G(owner);
        }

        // Properties
        public No E()
        {
            // Index 0 and index 1 both read ijo, so after g stores a certificate under index 0 the
            // same index returns it. An index with no case, for example 7, returns null.
            switch (iia)
            {
                case 0:
                    return ijo;
                case 1:
                    return ijo;
                case 2:
                    return ijk;
                case 3:
                    return ijn;
                case 4:
                    return ijm;
                case 10:
                    return ijl;
                default:
                    return null;
            }
        }
        public void g(No certificate)
        {

            // Index 0 writes one certificate into ijm, ijn, ijk and ijo at once and clears ijl;
            // any other listed index replaces only its own slot; an unlisted index changes
            // nothing. JC later needs ijo for secure authentication and ijn for file signing.
            switch (iia)
            {
                case 0:
                    {
                        ijm = ijn = ijk = ijo = certificate;
                        ijl = null;
                        break;
                    }
                case 1:
                    {
                        ijo = certificate;
                        break;
                    }
                case 2:
                    {
                        ijk = certificate;
                        break;
                    }
                case 3:
                    {
                        ijn = certificate;
                        break;
                    }
                case 4:
                    {
                        ijm = certificate;
                        break;
                    }
                case 10:
                    {
                        ijl = certificate;
                        break;
                    }
            }
        }
        public int P()
        {
            return iia;
        }
        public void L(int value)
        {
            iia = value;
        }
        public string j()
        {
            return ijw.o();
        }
        public void H(string value)
        {
            ijw.g(value);
        }
        public string D()
        {
            return F;
        }
        public void M(string value)
        {
            F = value;
        }
        public string t()
        {
            return ijw.D();
        }
        public void w(string value)
        {
            ijw.k(value);
        }
        public bool S()
        {
            return iif;
        }
        public void E(bool value)
        {
            iif = value;
        }
        public string M()
        {
            return iix;
        }
        public void C(string value)
        {
            if (value == null) { value = ""; }
            iix = value;
        }
        public int V()
        {
            return iib;
        }
        public void t(int value)
        {
            iib = value;
        }
        public int H()
        {
            return iic;
        }
        public void X(int value)
        {

            // Only 0, 1 and 2 are accepted, and OP turns them into receipt codes 1/3/5 or 2/4/6
            // depending on iib.
            if (value < 0 || value > 2) throw new Jqo(682, "Invalid receipt hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            iic = value;
        }

        public int k()
        {
            return ikk;
        }

        public void a (int value)
        {
            // Same 0 to 2 range as the receipt setting; the value stays in ikk and D can map it to
            // a name.
            if (value < 0 || value > 2) throw new Jqo(682, "Invalid file hash algorithm value. Valid values are 0 (SHA1), 1 (SHA256) and 2 (SHA512).");
            ikk = value;
        }

        private string D (int algorithm)
        {
            // Maps 0, 1 and 2 to the algorithm names; any other value yields an empty string.
            if (algorithm == 0) return "SHA1";
            else if (algorithm == 1) return "SHA256";
            else if (algorithm == 2) return "SHA512";
            else return "";
        }

      

        public int i()
        {
            return ijd;
        }
        public void z(int value)
        {
            ijd = value;
        }
        public bool g()
        {
            return l;
        }
        public void Jv(bool value)
        {

            l = value;
        }
        public No B()
        {
            // Mirrors E for the iid index: 0 and 1 both read ijr, 10 and 11 have their own slots,
            // and unknown indexes return null.
            switch (iid)
            {
                case 0:
                    return ijr;
                case 1:
                    return ijr;
                case 2:
                    return p;
                case 3:
                    return ijp;
                case 4:
                    return ijq;
                case 10:
                    return ijs;
                case 11:
                    return ijt;
                default:
                    return null;
            }
        }
        public void JJ(No certificate)
        {
            // Index 0 fills ijq, ijp, p and ijr with the same certificate and clears both ijs and
            // ijt. JC uses ijq to verify a signed receipt and accepts either p or ijs for
            // encryption.
            switch (iid)
            {
                case 0:
                    {
                        ijq = ijp = p = ijr = certificate;
                        ijs = ijt = null;
                        break;
                    }
                case 1:
                    {
                        ijr = certificate;
                        break;
                    }
                case 2:
                    {
                        p = certificate;
                        break;
                    }
                case 3:
                    {
                        ijp = certificate;
                        break;
                    }
                case 4:
                    {
                        ijq = certificate;
                        break;
                    }
                case 11:
                    {
                        ijt = certificate;
                        break;
                    }
                case 10:
                    {
                        ijs = certificate;
                        break;
                    }
            }
        }
        public int X()
        {
            return iid;
        }
        public void Jy(int value)
        {
            iid = value;
        }
        public bool L()
        {
            return ijw.n();
        }
        public void Jf(bool value)
        {
            ijw.i(value);
        }
        public string n()
        {
            return ikb;
        }
        public void Jg(string value)
        {

            ikb = value;
        }
        public string q()
        {
            return iiv;
        }
        public void JL(string value)
        {
            iiv = value;
        }
        public string EW()
        {
            return TFd;
        }
        public void JU(string value)
        {

            TFd = value;
        }
        public bool EE()
        {
            return iih;
        }
        public void Jr(bool value)
        {
            iih = value;
        }
        public int EO()
        {
            return ijw.a();
        }
        public void JH(int value)
        {
            ijw.o(value);
        }
        public bool Ey()
        {
            // False only when bp returns 3.
            return !(bp() == 3);
        }
        public void JO(bool value)
        {
            // Both base values are set together: true selects 6619 and 1, false selects 3305 and
            // 3.
            Dz(value ? 6619 : 3305);
            bc(value ? 1 : 3);
        }
        public int EP()
        {
            return iie;
        }
        public void JM(int value)
        {
            iie = value;
            // The version is also pushed into ijw so both places agree; bf later replaces ijw
            // without calling this.
            ijw.S(value);
        }
        public string Ej()
        {
            if (iju == null) return "";
            // For versions below 2 the date is first written in the fixed MM/dd/yyyy HH:mm:ss
            // pattern, parsed again through NC.h, and only then formatted with iis; newer versions
            // format iju with iis directly.
            if (iie < 2)
            {
                string text = iju.M("MM/dd/yyyy HH:mm:ss");
                return new NC(NC.h(text, false)).M(iis);
            }
            else
            {
                return iju.M(iis);
            }
        }
        public void Jb(string value)
        {
            // An empty string clears the date, and any other value is parsed through NC.h.
            iju = value.Length == 0 ? null : new NC(NC.h(value, false));
        }
        public int Ec()
        {
            return ijg;
        }
        public void Jw(int value)
        {
            // Values outside 0 to 3 are replaced by 0 rather than rejected, so 5 is stored as 0.
            if (value < 0 || value > 3)
            {
                value = 0;
            }
            ijg = value;
        }
        public int ED()
        {
            return e;
        }
        public void JN(int value)
        {
            e = value;
        }
        public Joi Et()
        {
            return ika;
        }
        public bool ES()
        {
            return ijy.S();
        }
        public void JE(bool value)
        {
            // Both JMe instances receive the value, but the getter reads only ijy.
            ijy.dj(value);
            ijz.dj(value);
        }

        private void JC (int mode)
        {
            // Mode 0 checks secure authentication: it needs version 3 or more, a certificate in
            // ijo and a recipient certificate in ijr. Version errors use code 688 and missing
            // certificates use 689.
            if (mode == 0)
            {   
                if (L())
                {
                    if (iie < 3) throw new Jqo (688, "SecureAuthentication is only supported when using OFTP version 2.0.");
                    if (ijo == null) throw new Jqo(689, "Certificate must be set for secure authentication.");
                    if (ijr == null) throw new Jqo(689, "RecipientCert must be set for secure authentication.");
                }
            }
            // Mode 1 checks signed receipts and file security, and both checks are skipped when OE
            // returns true. A security level of 3 makes EZ and OW both true, so it needs a signing
            // certificate and an encryption certificate.
            if (mode == 1)
            {

                if (iih && !OE())
                {
                    if (iie < 3) throw new Jqo(688, "SignedReceipt is only supported when using OFTP version 2.0.");
                    if (ijq == null  ) throw new Jqo(689, "RecipientCert must be set for receipt signature verification.");
                }
                if (e != 0 && !OE())
                {
                    if (iie < 3) throw new Jqo(688, "VirtualFileSecurityLevel is only supported when using OFTP version 2.0.");
                    if (EZ() && ijn == null) throw new Jqo(689, "Certificate must be set in order to sign the file.");
                    if (OW() && p == null && ijs == null) throw new Jqo(689, "RecipientCert must be set in order to encrypt the file.");
                }
            }
        }

        public override void bf()
        {
            // The base calls run first, and JO(false) then repeats Dz(3305) and also sets bc(3).
            base.JH(4);
            Dz(3305);
            JO(false);
            // The values below match the field initializers. iip, J, c, iiq, iir, r, y, ikd to ikk
            // and ikl are not assigned here, so they keep their current values across a reset.
            ihv = JY.bil;
            ihw = new byte[4];
            ihx = 0;
            ihy = 0;
            ihz = 0;
            f = 0;
            iia = 0;
            iib = 0;
            iic = 0;
            iid = 0;
            e = 0;
            iie = 3;
            iif = false;
            l = false;
            OFd = false;
            iig = false;
            iih = false;
            iii = false;
            iij = false;
            iik = true;
            iil = true;
            iim = true;
            iin = true;
            iio = true;
            iis = "MM/dd/yyyy HH:mm:ss";
            F = "";
            iit = "";
            iiu = "";
            iiv = "";
            iiw = "";
            h = "http://www.odette.org/TSL/TSL_OFTP2.XML";
            iix = ".";
            A = new string[1];
            epe = null;
            iiz = "";
            ija = "";
            ijb = "";
            ijc = 0;
            ijd = 0;
            ije = 0;
            ijf = 0;
            ijg = 0;
            ijh = 0L;
            iji = 0L;
            ijj = null;
            ijk = null;
            ijl = null;
            ijm = null;
            ijn = null;
            ijo = null;
            p = null;
            ijp = null;
            ijq = null;
            ijr = null;
            ijt = null;
            ijs = null;
            iju = null;
            Y = "";
            ijv = new JBz();
            Q = new JBz();
            // New JMP and JMe objects discard everything set through H, w, Jf, JH and JE.
            ijw = new JMP();
            ijx = new JMP();
            ijy = new JMe();
            ijz = new JMe();
            ika = new Joi();
            TFd = "";
            ikb = "";
            ikc = 0;
        }
        private void EA()
        {
            iik = !iik;
            // Besides flipping iik, this moves ikc from 7 back to 2; any other ikc value is left
            // as it is.
            if (ikc == 7) ikc = 2;
        }
        private bool En()
        {
            // En, Er, Eq, EZ, OW and OO all return false for versions below 3, whatever the flags
            // or levels say.
            return iif && !(iie < 3);
        }
        private bool Er()
        {
            return L() && !(iie < 3);
        }
        private bool Eq()
        {
            return iih && !(iie < 3);
        }
        private bool EZ()
        {
            // Levels 2 and 3 count as signing; OW counts levels 1 and 3 as encryption, so level 3
            // means both.
            return (e == 2 || e == 3) && !(iie < 3);
        }
        private bool OW()
        {
            return (e == 1 || e == 3) && !(iie < 3);
        }
        private bool OE()
        {
            // With iiq cleared this always returns false, and JC then runs its mode 1 checks.
            if (iiq)
            {
                return !t().Equals(D());
            }
            return false;
        }
        private bool OO()
        {
            return e != 0 && !(iie < 3);
        }
        private int Oy()
        {
            // Sizes are whole kilobytes from integer division; an upload stream in base.v takes
            // priority over the file named by ija. For example, 5000 bytes gives 4.
            if (base.v != null)
            {
                try
                {
                    return base.v.Qe() / 1024;
                }
                catch (Exception streamError)
                {
                    // On failure an error event fires and 0 is returned, so OP still writes a size
                    // of 1.
                    FireError(688, "Failed to get the size of upload stream.(" + Jqo.B(streamError) + ")");
                    return 0;
                }
            }
            try
            {
                return (int)(new Jox(ija).S() / 1024L);
            }
            catch (Exception fileError)
            {
                FireError(688, "Failed to get the size of sending file.(" + Jqo.B(fileError) + ")");
                return 0;
            }
        }
        private void OP()
        {
            // ijv is cleared first, so nothing from an earlier transfer is carried into the new
            // record.
            ijv.g();
            ijv.n(ijb);
            ijv.C(iju, iie);
            ijv.i(F);
            ijv.E(iiv);
            // Compression from ijg is sent only when neither file security nor En applies;
            // otherwise 0 is written.
            ijv.a((OO() || En()) ? 0 : ijg);
            ijv.F(JMg.P(ijg, ((En() || OO()) ? true : false), ijd));
            if (Y.Length > 0) ijv.Y(Y, iie);
            // For versions other than 3 only the first size field and ijf are written, and the
            // method returns before any security fields.
            if (iie != 3)
            {
                ijv.M(Oy() + 1);
                ijv.cn(ijf);
                return;
            }
            // Oy is called twice, so the file or stream is read for its size two separate times.
            ijv.M(Oy() + 1);
            ijv.z(Oy() + 1);
            ijv.cn(ijf);
            ijv.ci(e);
            if (OO() || Eq())
            {
                // iib 0 gives odd codes and iib 1 gives even codes, with iic picking the position.
                // For example, iib 1 with iic 1 writes 4. An iib outside 0 and 1 leaves cE unset.
                switch (iib)
                {
                    case 0:
                        {
                            if (iic == 0)
                            {
                                ijv.cE(1);
                            }
                            else if (iic == 1)
                            {
                                ijv.cE(3);
                            }
                            else if (iic == 2)
                            {
                                ijv.cE(5);
                            }
                            else throw new Jqo(682, "Invalid receipt hash algorithm.");
                            break;
                        }
                    case 1:
                        {
                            if (iic == 0)
                            {
                                ijv.cE(2);
                            }
                            else if (iic == 1)
                            {
                                ijv.cE(4);
                            }
                            else if (iic == 2)
                            {
                                ijv.cE(6);
                            }
                            else throw new Jqo(682, "Invalid receipt hash algorithm.");
                            break;
                        }
                }
            }
            else
            {
                ijv.cE(0);
            }
            // cS reflects En alone, while cj is 1 whenever file security or En applies.
            ijv.cS(En() ? 1 : 0);
            if (!OO() && !En())
            {
                ijv.cj(0);
            }
            else
            {
                ijv.cj(1);
            }
            ijv.j(Eq() ? "Y" : "N");
            ijv.S(iiz);
        }

        private byte g (bool highFlag, bool secondFlag, int lowBits)
        {
            // Packs a byte: bit 7 for the first flag, bit 6 for the second, and the low six bits
            // from lowBits. For example, (true, false, 5) gives 0x85.
            int result = 0x0;
            result += (highFlag ? 0x80 : 0x0);
            result += (secondFlag ? 0x40 : 0x0);
            // The mask keeps lowBits from spilling into the flag bits, so 0x45 contributes only
            // 0x05.
            result += (lowBits & 0x3f);
            return (byte)result;
        }

        private void OM()
        {
            // Reads ihv as text from offset 1, leaving out the first and the last byte.
            string text = JqY.UC(this.ihv, 1, this.ihv.Length - 2);
        }
        private void OV()
        {
            // Offsets 1 and 2 hold a two-digit reason code; int.Parse throws a FormatException if
            // they are not digits.
            int code = int.Parse(JqY.UC(this.ihv, 1, 2));
            string retryFlag = JqY.UC(this.ihv, 3, 1);
            // A retry flag of y at offset 3 sets ikg before the exception is thrown, so the flag
            // is kept after the failure.
            if (JqY.KQ(retryFlag, "y"))
            {
                ikg = true;
            }
            string message = null;
            // Version 3 responses carry a three-digit length at offset 4 and the reason text from
            // offset 7. A non-zero length throws that text with the code in front, as in 13:
            // followed by the text.
            if (iie == 3)
            {
                int length = int.Parse(JqY.UC(this.ihv, 4, 3));
                if (length > 0)
                {
                    string reason = length > 0 ? JqY.UC(this.ihv, 7, length) : "";
                    throw new Jqo(671, code.ToString() + ": " + reason);
                }
            }
            // Without a reason text, the message comes from JMg.k for the code, and code 13 gets
            // its own fixed wording.
            message = JMg.k(code);
            if (code == 13) message = "File exists and overwrite is set to false.";
            // Every path through this method throws Jqo 671, so callers never get a normal return.
            throw new Jqo(671, message);
        }
    }
}
