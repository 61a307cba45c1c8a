/*
 * Static helpers for building and checking XML security markup. They cover several jobs: splicing
 * or inserting text into XML strings, comparing two parsed trees regardless of child and attribute
 * order, and hashing and transforming text. They also sign and verify with RSA or ECDSA, choosing
 * the algorithm from the identifier's text, run symmetric ciphers over strings and streams, and
 * assemble signature, reference, key-info, encrypted-data, encrypted-key, token and timestamp
 * fragments. The fragments come from templates with numbered placeholders, filled by a chain of
 * Replace helpers where each step calls the one before and adds the next number. Signing and
 * verifying share one way of splitting the algorithm identifier and one suffix-to-hash mapping per
 * key family.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia {
/// <summary>
/// Holds no fields: every method creates the parsers, signers, ciphers and builders it needs, so
/// calls share no state and may run in any order.
/// </summary>
internal sealed class JMa
{
    /// <summary>
    /// Returns b with one node's text swapped for g. The result is the piece D gives from 0 up to
    /// the node's u(), then g, then the piece D gives from the node's H() through b.Length. If iz
    /// rejects path c, b is returned unchanged and Bt is never called.
    /// </summary>
    public static string k(string b, string c, string g)
        {
            oB document = new oB(
                    null, new object());
            // The same ik(true) call comes before Ib or iQ on every oB this class creates.
            document.ik(true);
            document.Ib(b);
            if (document.iz(c))
            {
                oJ element = document.Bt(c);
                return document.D(0, element.u()) + g + document.D(element.H(), b.Length);
            } else return b;
        }
    /// <summary>
    /// Parses each string into its own oB through iQ and compares the trees from their "/" nodes
    /// with P. The result is true only when P finds the two trees equal under its order-insensitive
    /// rules.
    /// </summary>
    public static bool k(string b, string c)
        {
            oB firstDocument = new oB(
                    null, new object());
            firstDocument.ik(true);
            firstDocument.iQ(b);
            oJ firstRoot = firstDocument.Bt("/");
            oB secondDocument = new oB(
                    null, new object());
            secondDocument.ik(true);
            secondDocument.iQ(c);
            oJ secondRoot = secondDocument.Bt("/");
            return P(firstRoot, secondRoot);
        }
    /// <summary>
    /// Recursive tree comparison that ignores the order of namespaces, attributes and children but
    /// not their multiplicity. Checks run in this order: w(), the E() entries paired by KQ on S(),
    /// the B() entries paired on w, j and n, then fT(), the child count fJ(), and finally every
    /// child paired with some unused child of c through a recursive P call. The first mismatch
    /// returns false.
    /// </summary>
    public static bool P(oJ b, oJ c)
        {
            if (!b.w().Equals(c.w()))
            {
                return false;
            } else {
                Joi al1 = new Joi(b.E());
                Joi al2 = new Joi(c.E());
                if (!(al1.Count == al2.Count))
                {
                    return false;
                } else {
                    Joi al3, al4, al5;
                    int intI;
                    int intJ;
                    int intK;
                    // Walks backwards so RemoveAt(i) only shifts entries that were already
                    // visited, keeping the outer index valid after a match.
                    for (int i = al1.Count - 1; i >= 0; i--)
                    {
                        oe namespaceAddress = (oe)al1[i];
                        string namespacePrefix = namespaceAddress.S();
                        for (int j = al2.Count - 1; j >= 0; j--)
                        {
                            oe namespaceAddress2 = (oe)al2[j];
                            if (JqY.KQ(namespacePrefix, namespaceAddress2.S()))
                            {
                                // Both partners are removed once paired, so one entry cannot
                                // satisfy two. For [x,x] against [x,y], the second x finds
                                // nothing, a leftover remains, and the result is false.
                                al2.RemoveAt(j);
                                al1.RemoveAt(i);
                                break;
                            }
                        }
                    }
                    // Equal counts alone do not prove a match; a leftover on either side means
                    // some entry found no partner.
                    if (al1.Count != 0 || al2.Count != 0)
                    {
                        return false;
                    }
                    al3 = new Joi(b.B());
                    al4 = new Joi(c.B());
                    if (!(al3.Count == al4.Count))
                    {
                        return false;
                    }
                    for (intI = al3.Count - 1; intI >= 0; intI--)
                    {
                        qv attr1 = (qv)al3[intI];
                        for (intJ = al4.Count - 1; intJ >= 0; intJ--)
                        {
                            qv attr2 = (qv)al4[intJ];
                            // An attribute pairs only when all three parts agree: w() through KQ,
                            // and j() and n() through Equals.
                            if (JqY.KQ(attr1.w(), attr2.w())
                                && attr1.j().Equals(attr2.j())
                                && attr1.n().Equals(attr2.n()))
                            {
                                al4.RemoveAt(intJ);
                                al3.RemoveAt(intI);
                                break;
                            }
                        }
                    }
                    if (al3.Count != 0 || al4.Count != 0)
                    {
                        return false;
                    }
                    if (!b.fT().Equals(c.fT()))
                    {
                        return false;
                    }
                    // Child counts must agree before the pairing loop; otherwise a surplus child
                    // of c could go unnoticed.
                    if (!(b.fJ() == c.fJ()))
                    {
                        return false;
                    } else {
                        // Greedy matching: each child of b, taken in order, claims the first
                        // remaining child of c that P accepts, and that child is removed so it
                        // cannot be claimed again.
                        al5 = new Joi(c.fO());
                        for (intK = 0; intK < b.fJ(); intK++)
                        {
                            oJ elementB = b.Bl(intK);
                            bool blnfind = false;
                            for (int n = 0; n < al5.Count;n++)
                            {
                                oJ elementD = (oJ)al5[n];
                                if (P(elementB, elementD))
                                {
                                    blnfind = true;
                                    al5.RemoveAt(n);
                                    break;
                                }
                            }
                            if (!blnfind)
                            {
                                return false;
                            }
                        }
                        if (al5.Count != 0)
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
        }
    /// <summary>
    /// Takes the HashAlgorithm chosen by dL.F for name c, hashes all of b, and returns the Hash
    /// bytes passed through JqY.F and then JqY.Uj.
    /// </summary>
    public static string a(byte[] b, string c)
        {
            HashAlgorithm hash = dL.F(c);
            hash.ComputeHash(b);
            return JqY.Uj(JqY.F(hash.Hash));
        }
    /// <summary>
    /// Same as l with the final flag s fixed to false.
    /// </summary>
    public static string M(string b, string c, string g, string m, bool o, bool p)
        {
            return l(b, c, g, m, o, p, false);
        }
    /// <summary>
    /// Drives one JLg instance. g is first written into a JoP through X, and that buffer's F() text
    /// becomes the first argument of P together with c, o, p, m and s. Only then is b fed through
    /// V, and i() gives the result, so P must run before V.
    /// </summary>
    public static string l(
            string b,
            string c,
            string g,
            string m,
            bool o,
            bool p,
            bool s)
        {
            JLg canonicalizer = new JLg();
            JoP buffer = new JoP();
            canonicalizer.X(g, buffer);
            canonicalizer.P(buffer.F(), c, o, p, m, s);
            canonicalizer.V(b, true);
            return canonicalizer.i();
        }
    /// <summary>
    /// Variant of l with o and p forced to true; the caller supplies only s.
    /// </summary>
    public static string h(string b, string c, string g, string m, bool o)
        {
            return l(b, c, g, m, true, true, o);
        }
    /// <summary>
    /// Variant of l with o and p true and s false.
    /// </summary>
    public static string n(string b, string c, string g, string m)
        {
            return l(b, c, g, m, true, true, false);
        }
    /// <summary>
    /// Verifies signature m (passed through JqY.j) over the bytes JqY.Up makes from b, using c. The
    /// algorithm text is cut from g just after the first '#', then split at its first '-': the left
    /// part picks the family ("rsa" or "ecdsa") and the right part picks the hash through the
    /// factory methods below. The method completes normally only when the verifier reports true; a
    /// false result or any other family throws Jqo.
    /// </summary>
    public static async Task i(
            string b,
            No c,
            string g,
            string m)
        {
            byte[] data = JqY.Up(b);
            string sigInBase64 = m;
            byte[] signature = JqY.j(sigInBase64);
            // If g has no '#', IndexOf returns -1 and the start index becomes 0. For g =
            // "x#rsa-sha256" the start index is 2.
            string algorithm = JqY.KW(g, g.IndexOf('#') + 1);
            string alg1 = JqY.UO(algorithm, 0, algorithm.IndexOf('-'));
            string opt = JqY.KW(algorithm, algorithm.IndexOf('-') + 1);
            if (alg1.Equals("rsa"))
            {
                er rsaVerifier = CreateRsaSigner(opt);
                // The key, signature and data are all set on the verifier before GG is awaited.
                rsaVerifier.q(c);
                rsaVerifier.P(signature);
                rsaVerifier.o(data);
                bool verified = await rsaVerifier.GG();
                if (!verified)
                {
                    throw new Jqo(
                            "Failed to verify signature using SignerCert.");
                }
            }
            else if (alg1.Equals("ecdsa"))
            {
                ez ecdsaVerifier = CreateEcdsaSigner(opt);
                ecdsaVerifier.Gs(c);
                ecdsaVerifier.M(signature);
                ecdsaVerifier.B(data);
                bool verified = await ecdsaVerifier.j();
                if (!verified)
                {
                    throw new Jqo(
                            "Failed to verify signature using SignerCert.");
                }
            }
            else
            {
                throw new Jqo(
                        "Not supported for:" + g);
            }
        }
    /// <summary>
    /// Signs the bytes JqY.Up makes from b with c and returns the signer output passed through
    /// JqY.Qy(…, false) and JqY.Uj. g is parsed the same way as in the verifier above. Key, data
    /// and the w() or H() call happen in that order before the result is read. Unknown families
    /// throw Jqo.
    /// </summary>
    public static string P(string b, No c, string g)
        {
            string algorithm = JqY.KW(g, g.IndexOf('#') + 1);
            string alg1 = JqY.UO(algorithm, 0, algorithm.IndexOf('-'));
            string opt = JqY.KW(algorithm, algorithm.IndexOf('-') + 1);
            if (alg1.Equals("rsa"))
            {
                er signer = CreateRsaSigner(opt);
                byte[] data = JqY.Up(b);
                signer.a(c);
                signer.o(data);
                signer.w();
                return JqY.Uj(JqY.Qy(signer.B(), false));
            }
            else if (alg1.Equals("ecdsa"))
            {
                ez signer = CreateEcdsaSigner(opt);
                byte[] data = JqY.Up(b);
                signer.Gh(c);
                signer.B(data);
                signer.H();
                return JqY.Uj(JqY.Qy(signer.M(), false));
            } else throw new Jqo(
                    "Not support signature method:" + g);
        }
    /// <summary>
    /// Maps a hash name to the value passed to u, matching by suffix on the invariant-lowercased
    /// text. For example, "RSA-SHA384" becomes "rsa-sha384", which ends with "sha384" and gives 3;
    /// "sha1" gives 0 and "md5" gives 7. A name with no known suffix falls back to 0 only when
    /// JqY.bL accepts it; otherwise Jqo names the lowered text.
    /// </summary>
    static private er CreateRsaSigner(string hashName)
        {
            er signer = new er(
                    null, new object());
            string lowered = hashName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            // Ordinal suffix checks after invariant lowercasing make the match independent of the
            // current culture and of the input's case.
            if (lowered.EndsWith("sha256", StringComparison.Ordinal))
            {
                signer.u(2);
            } else if (lowered.EndsWith("sha384", StringComparison.Ordinal))
            {
                signer.u(3);
            } else if (lowered.EndsWith("sha512", StringComparison.Ordinal))
            {
                signer.u(4);
            } else if (lowered.EndsWith("sha1", StringComparison.Ordinal))
            {
                signer.u(0);
            } else if (lowered.EndsWith("sha224", StringComparison.Ordinal))
            {
                signer.u(1);
            } else if (lowered.EndsWith("md5", StringComparison.Ordinal))
            {
                signer.u(7);
            }
            else
            {
                if (JqY.bL(lowered))
                {
                    signer.u(0);
                } else
                {
                    throw new Jqo("Unsupported RSA hash algorithm: " + lowered);
                }
            }
            return signer;
        }
    /// <summary>
    /// Uses the same suffix mapping as CreateRsaSigner but passes the value to w, so both key
    /// families choose a hash from identical names.
    /// </summary>
    static private ez CreateEcdsaSigner(string hashName)
        {
            ez signer = new ez(
                    null, new object());
            string lowered = hashName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (lowered.EndsWith("sha256", StringComparison.Ordinal))
            {
                signer.w(2);
            } else if (lowered.EndsWith("sha384", StringComparison.Ordinal))
            {
                signer.w(3);
            } else if (lowered.EndsWith("sha512", StringComparison.Ordinal))
            {
                signer.w(4);
            } else if (lowered.EndsWith("sha1", StringComparison.Ordinal))
            {
                signer.w(0);
            } else if (lowered.EndsWith("sha224", StringComparison.Ordinal))
            {
                signer.w(1);
            } else if (lowered.EndsWith("md5", StringComparison.Ordinal))
            {
                signer.w(7);
            }
            else
            {
                if (JqY.bL(lowered))
                {
                    signer.w(0);
                } else
                {
                    throw new Jqo("Unsupported RSA hash algorithm: " + lowered);
                }
            }
            return signer;
        }
    /// <summary>
    /// Runs string b through a JLu instance keyed by g and returns k(). The algorithm name c is
    /// replaced by cipher.Y(c) before L sees it, and IN must follow Ib before k() can be read.
    /// </summary>
    public static byte[] a(
            string b,
            string c,
            JoJ g)
        {
            JLu cipher = new JLu();
            c = cipher.Y(c);
            cipher.L(null, g, c);
            cipher.Ib(b);
            cipher.IN();
            return cipher.k();
        }
    /// <summary>
    /// Stream form of the JLu call above: reads from b and writes to c through S after the same Y
    /// and L setup.
    /// </summary>
    public static void E(
            JaJ b,
            JaJ c,
            string g,
            JoJ m)
        {
            JLu cipher = new JLu();
            g = cipher.Y(g);
            cipher.L(null, m, g);
            cipher.S(b, c);
        }
    /// <summary>
    /// Counterpart using JLY: byte input b goes in through D, a() runs, and S() gives the string
    /// result. Name c is passed through Y before M, as in the other cipher helpers.
    /// </summary>
    public static string D(byte[] b, string c, JoJ g)
        {
            JLY cipher = new JLY();
            c = cipher.Y(c);
            cipher.M(null, g, c);
            cipher.D(b);
            cipher.a();
            return cipher.S();
        }
    /// <summary>
    /// Stream form of the JLY call, passing true as the third argument to S.
    /// </summary>
    public static void S(
            JaJ b,
            JaJ c,
            string g,
            JoJ m)
        {
            JLY cipher = new JLY();
            g = cipher.Y(g);
            cipher.M(null, m, g);
            cipher.S(b, c, true);
        }
    /// <summary>
    /// Returns a key size in bytes for a cipher name, after JLB.Y has converted the name. Bits are
    /// divided by 8: AES256 or AES256GCM gives 32, AES192 or 3DES gives 24, AES128 gives 16, and
    /// DES gives 8. Names outside this list throw Jqo quoting the unconverted b.
    /// </summary>
    public static int S(string b)
        {
            int bits = 0;
            string name = new JLB(null, new object()).Y(b);
            if (JqY.KQ(name, "AES256") || JqY.KQ(name, "AES256GCM"))
            {
                bits = 256;
            } else if (JqY.KQ(name, "AES128") || JqY.KQ(name, "AES128GCM"))
            {
                bits = 128;
            } else if (JqY.KQ(name, "AES192") || JqY.KQ(name, "AES192GCM"))
            {
                bits = 192;
            } else if (JqY.KQ(name, "3DES"))
            {
                bits = 192;
            } else if (JqY.KQ(name, "DES"))
            {
                bits = 64;
            } else
            {
                throw new Jqo("Not implemented for:" + b);
            }
            return bits / 8;
        }
    /// <summary>
    /// Sizes the key from cipher name b through S, so an unknown name throws before c is touched.
    /// c.V() runs first, then dL.rx(keyLength) fills a JoP whose bytes and length go to c.Ql.
    /// </summary>
    public static void D(string b, JoJ c)
        {
            // For b = "AES128", keyLength is 16, and that is what dL.rx receives.
            int keyLength = S(b);
            JoP keyData = new JoP();
            c.V();
            keyData.E(dL.rx(keyLength));
            c.Ql(keyData.t(), keyData.L());
        }
    /// <summary>
    /// RSA-signs b with key g and writes the signer's D() output into p; nothing is returned. When
    /// m passes the JqY.bL check, n(true) is set, m is run through JLg.n into a buffer whose text
    /// goes to X, and o is given to g. The data is prepared through JoJ j and M before its i()
    /// bytes reach the signer.
    /// </summary>
    public static void G(
            string b,
            string c,
            No g,
            string m,
            string o,
            JoJ p)
        {
            JoJ data = new JoJ();
            er signer = CreateRsaSigner(c);
            if (!JqY.bL(m))
            {
                signer.n(true);
                JoP buffer = new JoP();
                new JLg().n(m, buffer);
                signer.X(buffer.F());
                signer.g(o);
            }
            data.j(b);
            data.M();
            signer.o(data.i());
            signer.a(g);
            signer.u();
            p.M(signer.D());
        }
    /// <summary>
    /// RSA-signs the bytes of b and returns D() passed through JqY.Qy(…, false) and JqY.Uj. Unlike
    /// G, m goes to X as is, without JLg.n. The n, X and g settings apply only when JLB.D(c) is
    /// true, and p is applied only when it passes the JqY.bL check.
    /// </summary>
    public static string w(
            JoJ b,
            string c,
            string g,
            string m,
            No o,
            string p)
        {
            er signer = CreateRsaSigner(g);
            signer.V(o);
            if (JLB.D(c))
            {
                signer.n(true);
                signer.X(m);
                if (!JqY.bL(p))
                {
                    signer.g(p);
                }
            }
            signer.o(b.i());
            signer.GM();
            return JqY.Uj(JqY.Qy(signer.D(), false));
        }
    /// <summary>
    /// Collects nodes under b (b included) whose C() equals c and a() equals g, using an explicit
    /// stack instead of recursion. A matching node's children are not searched, so matches nested
    /// inside a match are never returned.
    /// </summary>
    public static Joi V(
            oJ b,
            string c,
            string g)
        {
            Joi matches = new Joi();
            Joi pending = new Joi();
            pending.Add(b);
            while (pending.Count > 0)
            {
                oJ element = (oJ)pending[pending.Count - 1];
                pending.RemoveAt(pending.Count - 1);
                if (element.C().Equals(c) && element.a().Equals(g))
                {
                    matches.Add(element);
                } else {
                    // Children are pushed last-to-first so the first child is popped next. For a
                    // root with children A and B, B is pushed then A, and A is visited first,
                    // giving matches in document preorder.
                    for (int i = element.fJ() - 1; i >= 0; i--)
                        pending.Add(element.Bl(i));
                }
            }
            return matches;
        }
    /// <summary>
    /// First match from V in preorder, or null when none exists.
    /// </summary>
    public static oJ S(oJ b, string c, string g)
        {
            Joi matches = V(b, c, g);
            if (matches.Count == 0)
                return null;
            else
                return (oJ)matches[0];
        }
    /// <summary>
    /// Returns the fT() text only when exactly one node matches; zero or several matches give an
    /// empty string.
    /// </summary>
    public static string j(oJ b, string c, string g)
        {
            Joi matches = V(b, c, g);
            if (matches.Count == 1)
                return ((oJ)matches[0]).fT();
            else
                return "";
        }
    /// <summary>
    /// Scans b.gir in order and returns n() of the first attribute whose H(c) is true, or an empty
    /// string when none is.
    /// </summary>
    public static string V(oJ b, string c)
        {
            Joi attributes = b.gir;
            for (int i = 0; i < attributes.Count; i++)
            {
                qv attr = (qv)attributes[i];
                if (attr.H(c))
                    return attr.n();
            }
            return "";
        }
    /// <summary>
    /// Combines the node search and the attribute lookup: finds attribute m on the single matching
    /// node, and returns an empty string when the node count is not exactly one.
    /// </summary>
    public static string j(
            oJ b,
            string c,
            string g,
            string m)
        {
            Joi matches = V(b, c, g);
            if (matches.Count == 1)
                return V((oJ)matches[0], m);
            else
                return "";
        }
    /// <summary>
    /// Matches an attribute on both parts: w() against g and j() against c, in that argument order.
    /// Returns its n(), or an empty string when no attribute matches.
    /// </summary>
    public static string i(oJ b, string c, string g)
        {
            Joi attributes = b.gir;
            for (int i = 0; i < attributes.Count; i++)
            {
                qv attr = (qv)attributes[i];
                if (attr.w().Equals(g)
                    && attr.j().Equals(c))
                {
                    return attr.n();
                }
            }
            return "";
        }

    /// <summary>
    /// Parses b, applies Bi(c), and returns yU() or yd() as chosen by g. Any exception from parsing
    /// or output makes the method return b unchanged.
    /// </summary>
    public static string n(string b, string c, bool g)
        {
            try
            {
                oB document = new oB(
                        null, new object());
                document.ik(true);
                document.Ib(b);
                document.Bi(c);
                return g ? document.yU() : document.yd();
            }
            catch (Exception)
            {
                return b;
            }
        }
    /// <summary>
    /// Inserts one attribute g="p" into the start of the node found by path c and returns the new
    /// text. If one of the yy() entries accepts m through S, its i() value replaces o as the prefix
    /// and no declaration is written. Otherwise a non-empty o also gets a declaration. For example,
    /// with o "p1", m "urn:x", g "Id", p "v" and no match, the text becomes xmlns:p1="urn:x"
    /// p1:Id="v".
    /// </summary>
    public static string B(
        string b,
        string c,
        string g,
        string m,
        string o,
        string p)
        {
            oB document = new oB(
                    null, new object());
            document.ik(true);
            document.Ib(b);
            document.Bi(c);
            bool found = false;
            for (int i = 0; i < document.yy(); i++)
            {
                if (document.iy(i).S(m))
                {
                    o = document.iy(i).i();
                    found = true;
                    break;
                }
            }
            string attribute = "";
            if (!found && !JqY.bL(o))
            {
                attribute = "xmlns:" + o + "=\"" + m + "\" ";
            }
            if (!JqY.bL(o))
            {
                attribute = attribute + o + ":";
            }
            attribute = attribute + g + "=\"" + p + "\"";
            // The split point is one before the node's u(). The character at intPos is dropped and
            // replaced by a space, the attribute text and '>', between the JqY.UO and JqY.KW
            // pieces of b.
            int intPos = document.Bt(c).u() - 1;
            return JqY.UO(b, 0, intPos)
                    + " "
                    + attribute
                    + ">"
                    + JqY.KW(b, intPos + 1);
        }
    /// <summary>
    /// Builds a Reference element with URI b, one Transform with algorithm c, an optional
    /// InclusiveNamespaces PrefixList g, digest method m and digest value o. Values are inserted
    /// without escaping, so they must already be valid attribute or text content.
    /// </summary>
    public static string n(
        string b,
        string c,
        string g,
        string m,
        string o)
        {
            JaP builder = new JaP();
            builder.mQ(S("<ds:Reference URI=\"{0}\">", b));
            builder.mQ(S("<ds:Transforms><ds:Transform Algorithm=\"{0}\">", c));
            if (!JqY.bL(g))
            {
                builder.mQ(L(
                        "<ec:InclusiveNamespaces xmlns:ec=\"{1}\" PrefixList=\"{0}\"/>",
                        g,
                        "http://www.w3.org/2001/10/xml-exc-c14n#"));
            }
            builder.mQ("</ds:Transform></ds:Transforms>");
            builder.mQ(S("<ds:DigestMethod Algorithm=\"{0}\"/>", m));
            builder.mQ(S("<ds:DigestValue>{0}</ds:DigestValue>", o));
            builder.mQ("</ds:Reference>");
            return builder.V();
        }
    /// <summary>
    /// Builds a Signature element with Id b, canonicalization method c, optional prefix list g and
    /// signature method m. The o entries (each must be a string, or the cast throws) follow inside
    /// SignedInfo, then signature value p. s is appended as is before the closing tag.
    /// </summary>
    public static string O(
        string b,
        string c,
        string g,
        string m,
        Joi o,
        string p,
        string s)
        {
            JaP builder = new JaP();
            builder.mQ(L(
                    "<ds:Signature xmlns:ds=\"{1}\" Id=\"{0}\">",
                    b,
                    "http://www.w3.org/2000/09/xmldsig#"));
            builder.mQ(S(
                    "<ds:SignedInfo><ds:CanonicalizationMethod Algorithm=\"{0}\">",
                    c));
            if (!JqY.bL(g))
            {
                builder.mQ(L(
                        "<ec:InclusiveNamespaces xmlns:ec=\"{1}\" PrefixList=\"{0}\"/>",
                        g,
                        "http://www.w3.org/2001/10/xml-exc-c14n#"));
            }
            builder.mQ("</ds:CanonicalizationMethod>");
            builder.mQ(S("<ds:SignatureMethod Algorithm=\"{0}\"/>", m));
            for (int i = 0; i < o.Count; i++)
            {
                builder.mQ((String)o[i]);
            }
            builder.mQ("</ds:SignedInfo>");
            builder.mQ(S("<ds:SignatureValue>{0}</ds:SignatureValue>", p));
            builder.mQ(s);
            builder.mQ("</ds:Signature>");
            return builder.V();
        }
    /// <summary>
    /// Builds KeyInfo with a subject key identifier reference. The placeholders are {0} keyInfoId,
    /// {1} referenceId, {2} keyIdentifier, {3} prefix and {4} utilityPrefix. With addTokenType, a
    /// second prefix formed by appending "11" (for example "wsse" gives "wsse11") is declared and
    /// carries a TokenType attribute.
    /// </summary>
    static private string BuildSubjectKeyIdentifierKeyInfo(
            string keyInfoId,
            string referenceId,
            string prefix,
            string utilityPrefix,
            string keyIdentifier,
            bool addTokenType)
        {
            if(addTokenType)
            {
                string prefix11 = prefix + "11";
                String tokenType = "http://docs.oasis-open.org/wss/2004/01"
                           + "/oasis-200401-wss-x509-token-profile-1.0"
                           + "#X509SubjectKeyIdentifier";
                return i(
                        "<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\" xmlns:"
                        + prefix11
                        + "=\"http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd\" "
                        + prefix11
                        + ":TokenType=\"" + tokenType + "\"><{3}:KeyIdentifier EncodingType=\"http://docs.oasis-open.org"
                        + "/wss/2004/01/oasis-200401-wss-soap-message-security-"
                        + "1.0#Base64Binary\" ValueType=\"http://docs.oasis-"
                        + "open.org/wss/2004/01/"
                        + "oasis-200401-wss-x509-token-profile-1.0#"
                        + "X509SubjectKeyIdentifier"
                        + "\">{2}</{3}:KeyIdentifier></{3}:SecurityTokenReference></ds:KeyInfo>",
                        keyInfoId,
                        referenceId,
                        keyIdentifier,
                        prefix,
                        utilityPrefix);
            }
            else
            {
                return i(
                        "<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\"><{3}:KeyIdentifier EncodingType=\"http://docs.oasis-open.org" + "/wss/2004/01/oasis-200401-wss-soap-message-security-" + "1.0#Base64Binary\" ValueType=\"http://docs.oasis-" + "open.org/wss/2004/01/" + "oasis-200401-wss-x509-token-profile-1.0#" + "X509SubjectKeyIdentifier"
                        + "\">{2}</{3}:KeyIdentifier></{3}:SecurityTokenReference></ds:KeyInfo>",
                        keyInfoId,
                        referenceId,
                        keyIdentifier,
                        prefix,
                        utilityPrefix);
            }
        }
    /// <summary>
    /// Builds EncryptedData with Id b, method c and a fixed content Type. Its KeyInfo references
    /// URI g under prefix o, and its CipherValue holds m.
    /// </summary>
    public static string i(
        string b,
        string c,
        string g,
        string m,
        string o)
        {
            JaP builder = new JaP();
            builder.mQ(a(
                    "<xenc:EncryptedData xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\" Id=\"{0}\" Type=\"{2}\"><xenc:EncryptionMethod Algorithm=\"{1}\"/>",
                    b,
                    c,
                    "http://www.w3.org/2001/04/xmlenc#Content"));
            builder.mQ(E(
                    "<ds:KeyInfo xmlns:ds=\"{3}\"><{1}:SecurityTokenReference xmlns:wsse=\"{2}\"><{1}:Reference URI=\"{0}\"/></{1}:SecurityTokenReference></ds:KeyInfo>",
                    g,
                    o,
                    "http://docs.oasis-open.org/wss/2004/01"
                            + "/oasis-200401-wss-wssecurity-secext-1.0.xsd",
                    "http://www.w3.org/2000/09/xmldsig#"));
            builder.mQ(S(
                    "<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData></xenc:EncryptedData>",
                    m));
            return builder.V();
        }
    /// <summary>
    /// Builds EncryptedData for attachment content: Id b, MimeType m and method c. Key reference g
    /// is written under prefix s, which is declared on SecurityTokenReference. The cipher data is
    /// referenced by URI o through one Transform with algorithm p.
    /// </summary>
    public static string R(
        string b,
        string c,
        string g,
        string m,
        string o,
        string p,
        string s)
        {
            JaP builder = new JaP();
            builder.mQ(E(
                    "<xenc:EncryptedData xmlns:xenc=\"{2}\" Id=\"{0}\" MimeType=\"{1}\" Type=\"{3}\">",
                    b,
                    m,
                    "http://www.w3.org/2001/04/xmlenc#",
                    "http://docs.oasis-open.org/wss/"
                            + "oasis-wss-SwAProfile-1.1#Attachment-Content-Only"));
            builder.mQ(S("<xenc:EncryptionMethod Algorithm=\"{0}\"/>", c));
            builder.mQ(E(
                    "<ds:KeyInfo xmlns:ds=\"{3}\"><{1}:SecurityTokenReference xmlns:{1}=\"{2}\"><{1}:Reference URI=\"{0}\"/></{1}:SecurityTokenReference></ds:KeyInfo>",
                    g,
                    s,
                    "http://docs.oasis-open.org/wss/2004/01"
                            + "/oasis-200401-wss-wssecurity-secext-1.0.xsd",
                    "http://www.w3.org/2000/09/xmldsig#"));
            builder.mQ(a(
                    "  <xenc:CipherData><xenc:CipherReference URI=\"{0}\"><xenc:Transforms><ds:Transform xmlns:ds=\"{2}\" Algorithm=\"{1}\"/></xenc:Transforms></xenc:CipherReference></xenc:CipherData></xenc:EncryptedData>",
                    o,
                    p,
                    "http://www.w3.org/2000/09/xmldsig#"));
            return builder.V();
        }
    /// <summary>
    /// Unlike the other builders, {0} here is the token prefix and the KeyInfo start tag is written
    /// separately through S. The placeholders are {1} referenceId, {2} issuer name, {3} serial
    /// number and {4} utilityPrefix.
    /// </summary>
    static private string BuildIssuerSerialKeyInfo(
            string keyInfoId,
            string referenceId,
            string prefix,
            string utilityPrefix,
            string issuerName,
            string serialNumber)
        {
            return S("<ds:KeyInfo Id=\"{0}\">", keyInfoId)
                    + i(
                            "<{0}:SecurityTokenReference {4}:Id=\"{1}\"><ds:X509Data><ds:X509IssuerSerial><ds:X509IssuerName>{2}</ds:X509IssuerName><ds:X509SerialNumber>{3}</ds:X509SerialNumber></ds:X509IssuerSerial></ds:X509Data></{0}:SecurityTokenReference></ds:KeyInfo>",
                            prefix,
                            referenceId,
                            issuerName,
                            serialNumber,
                            utilityPrefix);
        }
    /// <summary>
    /// valueType is joined into the template directly rather than through a placeholder. With
    /// addTokenType, the same value is also written as the TokenType attribute under the prefix
    /// formed by appending "11".
    /// </summary>
    static private string BuildReferenceKeyInfo(
            string keyInfoId,
            string referenceId,
            string prefix,
            string utilityPrefix,
            string uri,
            string valueType,
            bool addTokenType)
        {
            if(addTokenType)
            {
                string prefix11 = prefix + "11";
                return i(
                        "<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\" xmlns:"
                        + prefix11 + "=\"http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd\" "
                        + prefix11 + ":TokenType=\"" + valueType + "\"><{3}:Reference URI=\"{2}\" ValueType=\""
                        + valueType + "\" /></{3}:SecurityTokenReference></ds:KeyInfo>",
                        keyInfoId,
                        referenceId,
                        uri,
                        prefix,
                        utilityPrefix);
            }
            else
            {
                return i(
                        "<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\"><{3}:Reference URI=\"{2}\" ValueType=\"" + valueType + "\" /></{3}:SecurityTokenReference></ds:KeyInfo>",
                        keyInfoId,
                        referenceId,
                        uri,
                        prefix,
                        utilityPrefix);
            }
        }
    /// <summary>
    /// Selects the KeyInfo form from b. 0 gives issuer and serial number, with the issuer taken
    /// from YA() or YQ() as chosen by x. 1 and 3 give a URI reference to s that differs only in
    /// ValueType. 2 gives a subject key identifier from p.Yx(). Any other value throws Jqo. z
    /// controls the token type only for forms 1, 2 and 3.
    /// </summary>
    public static string d(
            int b,
            string c,
            string g,
            string m,
            string o,
            No p,
            string s,
            bool x,
            bool z)
        {
            if (b == 0)
            {
                return BuildIssuerSerialKeyInfo(
                        c,
                        g,
                        m,
                        o,
                        x ? p.YA() : p.YQ(),
                        JJa.gn(p.oc()));
            } else if (b == 1)
            {
                return BuildReferenceKeyInfo(
                        c,
                        g,
                        m,
                        o,
                        s,
                        "http://docs.oasis-open.org/wss/"
                                + "2004/01/oasis-200401-wss-x509-token-profile"
                                + "-1.0#X509v3",
                        z);
            } else if (b == 3)
            {
                return BuildReferenceKeyInfo(
                        c,
                        g,
                        m,
                        o,
                        s,
                        "http://docs.oasis-open.org/wss/2004/01/oasis-200401-"
                                + "wss-x509-token-profile-1.0#X509PKIPathv1",
                        z);
            } else if (b == 2)
            {
                byte[] subjectKeyId = p.Yx();
                // A null or empty identifier from the certificate throws instead of producing an
                // empty KeyIdentifier.
                if (subjectKeyId == null || subjectKeyId.Length == 0)
                {
                    throw new Jqo(
                            "The certificate doesn't contain "
                                    + "SUBJECT_KEY_IDENTIFIER extension.");
                }
                string encodedKeyId = JqY.UI(subjectKeyId);
                return BuildSubjectKeyIdentifierKeyInfo(c, g, m, o, encodedKeyId, z);
            } else
            {
                throw new Jqo("Not support key format:" + b.ToString());
            }
        }
    /// <summary>
    /// Builds a BinarySecurityToken: {0} is prefix c, {1} is utility prefix g (also declared), {2}
    /// is encoding type m, {3} is value type o and {4} is Id b. p is joined in before substitution,
    /// so any placeholder text inside p is replaced as well.
    /// </summary>
    public static string y(
            string b,
            string c,
            string g,
            string m,
            string o,
            string p)
        {
            string template = "<{0}:BinarySecurityToken "
                     + "xmlns:{1}=\"http://docs.oasis-open.org/"
                     + "wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd"
                     + "\" EncodingType=\"{2}\" ValueType=\"{3}\" {1}:Id=\""
                     + "{4}\">"
                     + p
                     + "</{0}:BinarySecurityToken>";
            return i(template, c, g, m, o, b);
        }
    /// <summary>
    /// Builds a Timestamp with prefix c and Id g. Created comes from k(0) and Expires from k(b);
    /// both go through NC.g().u(offset).S("").
    /// </summary>
    public static string M(int b, string c, string g)
        {
            String template = "<{0}:Timestamp {0}:Id=\"{1}\"><{0}:Created>{2}</{0}:Created><{0}:Expires>{3}</{0}:Expires></{0}:Timestamp>";
            return E(template, c, g, i(), k(b));
        }
    /// <summary>
    /// Builds EncryptedKey with Id b, method c, digest method g, key info x appended as is, cipher
    /// value o and, when p has entries, a ReferenceList with one DataReference per entry. c may be
    /// given a fixed method identifier first, depending on g and m.
    /// </summary>
    public static string Y(
            string b,
            string c,
            string g,
            string m,
            string o,
            List<string> p,
            string s,
            string x)
        {
            if (JqY.KQ(c, ""))
            {
                if (JqY.KQ(g, "")
                        || JqY.KQ(g, ""))
                {
                    c = "http://www.w3.org/"
                            + "2009/xmlenc11#rsa-oaep";
                }
                if (!JqY.KQ(m, ""))
                {
                    c = "http://www.w3.org/"
                            + "2009/xmlenc11#rsa-oaep";
                }
            }
            string mgfElement = "";
            JoP mgfBuffer = new JoP();
            JLB.S(m, mgfBuffer);
            // The MGF element is written only when JLB.S yields a non-empty value for m and JLB.D
            // accepts the final c.
            if (mgfBuffer.L() > 0
                    && !JqY.KQ(mgfBuffer.F(), "")
                    && JLB.D(c))
            {
                mgfElement = "<xenc11:MGF xmlns:xenc11=\""
                  + "http://www.w3.org/2009/xmlenc11#\" Algorithm=\""
                  + mgfBuffer.F()
                  + "\"/>";
            }
            string oaepParams = "";
            // OAEP parameters are written only when s passes the JqY.bL check: JLr.i writes s into
            // rawParams, and encodedParams.Qo takes those bytes to give the element text.
            if (!JqY.bL(s))
            {
                JoP rawParams = new JoP();
                JoP encodedParams = new JoP();
                JLr.i(s, rawParams);
                encodedParams.Qo(rawParams.t(), rawParams.L());
                oaepParams = S("<xenc:OAEPparams>{0}</xenc:OAEPparams>", encodedParams.F());
            }
            JaP builder = new JaP();
            builder.mQ(L(
                    "<xenc:EncryptedKey xmlns:xenc=\"{1}\" Id=\"{0}\">",
                    b,
                    "http://www.w3.org/2001/04/xmlenc#"));
            // mgfElement and oaepParams are joined into the template before a() runs, so their
            // contents also pass through placeholder replacement.
            builder.mQ(a(
                    "<xenc:EncryptionMethod Algorithm=\"{0}\"><ds:DigestMethod xmlns:ds=\"{2}\" Algorithm=\"{1}\"/>"
                    + mgfElement
                    + oaepParams
                    + "</xenc:EncryptionMethod>",
                    c,
                    g,
                    "http://www.w3.org/2000/09/xmldsig#"));
            builder.mQ(x);
            builder.mQ(S(
                    "<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData>",
                    o));
            // p must not be null, because Count is read even when no references are wanted.
            if (p.Count >0)
            {
                builder.mQ("<xenc:ReferenceList>");
                for (int i = 0; i < p.Count; i++)
                    builder.mQ(S(
                            "<xenc:DataReference URI=\"{0}\"/>",
                            p[i]));

                builder.mQ("</xenc:ReferenceList>");
            }
            builder.mQ("</xenc:EncryptedKey>");
            return builder.V();
        }
        /// <summary>
        /// The leading underscore keeps the result from starting with a digit, whatever JqY.w
        /// returns.
        /// </summary>
        public static string n()
        {
            return "_" + JqY.w();
        }
    /// <summary>
    /// Time text for offset 0, used as the Created value in M.
    /// </summary>
    public static string i()
        {
            return k(0);
        }
    public static string k(int b)
        {
            return NC.g().u(b).S("");
        }
    /// <summary>
    /// Replaces every "{0}", not just the first. For example, S("{0}-{0}", "a") gives "a-a".
    /// </summary>
    public static string S(string b, string c)

        {
            return b.Replace("{0}", c);
        }
    /// <summary>
    /// Substitution runs in sequence on the whole string, so a value given for {0} that itself
    /// contains "{1}" is replaced in the next step.
    /// </summary>
    public static string L(string b, string c, string g)
        {
            string sum = S(b, c);
            return sum.Replace("{1}", g);
        }
    /// <summary>
    /// Adds {2} on top of L; E, i and f below each add the next number the same way.
    /// </summary>
    public static string a(
            string b,
            string c,
            string g,
            string m)
        {
            string sum = L(b, c, g);
            return sum.Replace("{2}", m);
        }
    public static string E(
            string b,
            string c,
            string g,
            string m,
            string o)
        {
            string sum = a(b, c, g, m);
            return sum.Replace("{3}", o);
        }
    public static string i(
            string b,
            string c,
            string g,
            string m,
            string o,
            string p)
        {
            string sum = E(b, c, g, m, o);
            return sum.Replace("{4}", p);
        }
    public static string f(
            string b,
            string c,
            string g,
            string m,
            string o,
            string p,
            string s)
        {
            string sum = i(b, c, g, m, o, p);
            return sum.Replace("{5}", s);
        }
    /// <summary>
    /// Copies b to c in 4096-byte chunks until Wd returns zero or less. Only IOException is
    /// wrapped, as Jqo with code 1224 and the original message attached; other exceptions propagate
    /// unchanged.
    /// </summary>
    public static void j(JaJ b, Jqz c)
        {
            int read;
            Byte[] buffer = new Byte[4096];
            try
            {
                // Only the first read bytes are written, so a short final chunk does not copy
                // stale bytes from the previous pass.
                while ((read = b.Wd(buffer)) > 0)
                {
                    c.k(buffer, 0, read);
                }
            }
            catch (IOException e)
            {
                throw new Jqo(
                        1224,
                        "An I/O exception has occurred: "
                                + Jqo.B(e));
            }
        }
    /// <summary>
    /// Asynchronous copy loop with the same chunk size, end condition and IOException wrapping,
    /// reading through WG.
    /// </summary>
    public static async Task i(
            JaJ b,
            Jqz c)
        {
            int read;
            Byte[] buffer = new Byte[4096];
            try
            {
                while ((read = await b.WG(buffer)) > 0)
                {
                    c.k(buffer, 0, read);
                }
            }
            catch (IOException e)
            {
                throw new Jqo(
                        1224,
                        "An I/O exception has occurred: "
                                + Jqo.B(e));
            }
        }
    /// <summary>
    /// Converts bytes c to text through g.i, fills items through Ya.S, and replaces each item's
    /// value through C with g.u applied to its i(). The items are then loaded into a ue with X(…,
    /// true, false) and passed to b.EE. The only return is true; failures surface as exceptions.
    /// </summary>
    public static bool t(
            JMq b,
            byte[] c,
            Jqq g)
        {
            String tempStr = g.i(c);
            Joi items = new Joi();
            Ya.S(items,tempStr);
            for (int i = 0; i < items.Count;i++)
            {
                hw item = (hw)items[i];
                item.C(g.u(item.i()));
            }
            ue result= new ue();
            result.X(items, true, false);
            b.EE(result);
            return true;
        }
}
}
