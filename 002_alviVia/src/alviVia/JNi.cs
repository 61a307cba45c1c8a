/*
 * Holds a packet with tag 4 whose fields are a version, a signature type, hash and public-key
 * algorithms, an eight-byte key id and a nested flag. Ns parses these fields lazily and lZ writes
 * them, through the base class's state machine. Several accessors hide base members of the same
 * name (B, L, q, i, S), so the setters call base.B() explicitly to mark the bytes stale.
 */
using alviVia;
using System;
using ibe22vR;

namespace alviVia {
internal sealed class JNi : JNN {
    private int version;
    private int signatureType;
    private        int publicKeyAlgorithm;
    private int hashAlgorithm;
    private bool nested;
    private JoP keyId = new JoP();

    /// <summary>
    /// Defaults are version 3, signature type 0, public-key algorithm 1, hash algorithm 2, and not
    /// nested.
    /// </summary>
    public JNi() {
        j(4);
        version = 3;
        signatureType = 0;
        publicKeyAlgorithm = 1;
        hashAlgorithm = 2;
        nested = false;
    }

    public int S() {
        P();
        return version;
    }
	
    public int i() {
        P();
        return signatureType;
    }
	
    public void Ns(int value) {
        if (!(signatureType == value)) {
            signatureType = value;
            base.B();
        }
    }
	
    public int q() {
        P();
        return publicKeyAlgorithm;
    }
	
    public void Nc(int value) {
        if (!(publicKeyAlgorithm == value)) {
            publicKeyAlgorithm = value;
            base.B();
        }
    }
	
    public int L() {
        P();
        return hashAlgorithm;
    }
	
    public void Nb(int value) {
        if (!(hashAlgorithm == value)) {
            hashAlgorithm = value;
            base.B();
        }
    }
	
    public byte[] B() {
        P();
        return keyId.t();
    }
	
    public void j(byte[] value, int length) {
        // Stores the id and marks the packet dirty only when keyId.H(value, length) is false.
        if (!keyId.H(value, length)) {
            keyId.V(value, length);
            base.B();
        }
    }
	
    public bool n() {
        P();
        return nested;
    }
	
    public void NA(bool value) {
        if (!(nested == value)) {
            nested = value;
            base.B();
        }
    }

    /// <summary>
    /// Hash algorithm is written before public-key algorithm, the reverse of the accessor order. An
    /// empty key id throws Jqo 0x72, and D rejects any length other than eight.
    /// </summary>
    protected internal override void lZ(JoP output) {
        E(output, version, 1);
        E(output, signatureType, 1);
        E(output, hashAlgorithm, 1);
        E(output, publicKeyAlgorithm, 1);
        if (!(keyId.L() > 0)) {
            throw new Jqo(0x72, Jiu.YP(0x72));
        }
        D(output, keyId.t(), keyId.L());
        // The flag is inverted on the wire: nested writes 0 and not nested writes 1, matching the
        // == 0 test in Ns.
        E(output, nested ? 0 : 1, 1);
    }

    protected internal override void Ns() {
        version = w(1);
        // Any version other than 3 throws Jqo 0x6C.
        if (!(version == 3)) throw new Jqo(0x6C, "Unsupport version of One-Pass Signature Packet.");
        signatureType = w(1);
        hashAlgorithm = w(1);
        publicKeyAlgorithm = w(1);
        keyId.H();
        // k reads exactly eight bytes at the cursor.
        k(keyId);
        nested = w(1) == 0;
    }

    public override string ToString() {
        base.ToString();
        b.j("\r\n\tVersion: ");
        b.L(S());
        b.j("\r\n\tSignature Type: ");
        b.L(i());
        b.j(", ");
        b.j(Jiu.YI(i()));
        b.j("\r\n\tHash Algorithm: ");
        b.j(Jiu.mr(L()));
        b.j("\r\n\tPublic-key Algorithm: ");
        b.j(Jiu.mQ(q()));
        b.j("\r\n\tKeyId: ");
        // Prints eight bytes of key id whatever its stored length.
        Jiu.i(B(), 8, b);
        b.j("\r\n\tNested: ");
        b.j(n() ? "True" : "False");
        return b.F();
    }
}

}
