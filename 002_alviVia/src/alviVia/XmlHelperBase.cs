/*
 * Shared helpers for the XML processors: lookup tables between XML Signature and Encryption
 * algorithm URIs and short names, a qualified-name splitter, a list tokenizer, and small string
 * utilities built on edM buffers. Several of the utilities reuse the private textBuffer, so each
 * call overwrites the buffer that the previous call read its result from. Lookups either write
 * into a caller-supplied edM with E() or return a string, and several leave the target unchanged
 * when nothing matches. Logging goes through the optional BBz serializer set with S().
 */
namespace alviVia {
    internal class XmlHelperBase : eix {

    /// <summary>
    /// Optional BBz used by XmlStreamProcessor as a data source and sink, and here as the log
    /// target; both constructors and XmlStreamProcessor.ds() set it to null.
    /// </summary>
    protected internal BBz serializer = null;
    /// <summary>
    /// Scratch buffer reused by t, a, D, z, j and F; each of these starts by calling E() on it with
    /// its input.
    /// </summary>
    private edM textBuffer = new edM();
    /// <summary>
    /// Result buffer used by the node lookups in XmlFilterProcessor.
    /// </summary>
    protected internal edM valueBuffer = new edM();
    protected internal edM J = new edM();

    /// <summary>
    /// Passes a null owner and a fresh object as the context to the base class.
    /// </summary>
    public XmlHelperBase() : base(null,new object()) {
        serializer = null;
    }

    public XmlHelperBase(object owner, object context) : base(owner,context) {
        serializer = null;
    }

    public void GetTransformName(string uri, edM name) {
        // Maps a transform or canonicalization URI to its short name; an unknown URI is copied
        // into name as it is, so callers get either a short name or the URI itself.
        if(TextEquals(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature"))
            name.E("ENVELOPED");
        else if(TextEquals(uri, "http://www.w3.org/2000/09/xmldsig#base64"))
            name.E("BASE64");
        else if(TextEquals(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315"))
            name.E("C14N");
        else if(TextEquals(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments"))
            name.E("C14N_COMMENTS");
        else if(TextEquals(uri, "http://www.w3.org/2006/12/xml-c14n11"))
            name.E("C14N11");
        else if(TextEquals(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments"))
            name.E("C14N11_COMMENTS");
        else if(TextEquals(uri, "http://www.w3.org/2001/10/xml-exc-c14n#"))
            name.E("EXC_C14N");
        else if(TextEquals(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments"))
            name.E("EXC_C14N_COMMENTS");
        else
            name.E(uri);
    }

    public void L(string uri, edM name) {
        // Maps a digest URI to its short name; there is no else branch, so name keeps its previous
        // content for unknown URIs.
        if(TextEquals(uri, "http://www.w3.org/2000/09/xmldsig#sha1"))
            name.E("SHA1");
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224"))
            name.E("SHA224");
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#sha256"))
            name.E("SHA256");
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384"))
            name.E("SHA384");
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#sha512"))
            name.E("SHA512");
    }

    public void GetMgfDigestName(string uri, edM name) {
        // Applies the same mapping to MGF1 digest URIs from XML Encryption 1.1; unknown URIs leave
        // name untouched.
        if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1"))
            name.E("SHA1");
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224"))
            name.E("SHA224");
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256"))
            name.E("SHA256");
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384"))
            name.E("SHA384");
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512"))
            name.E("SHA512");
    }

    public void GetHashAlgorithmUri(string name, edM uri) {
        // Maps a name to a URI; SHA224 and SHA384 map to URN values rather than http URIs, and an
        // unknown name leaves uri untouched.
        if(TextEquals(name, "SHA1"))
            uri.E("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
        else if(TextEquals(name, "SHA224"))
            uri.E("urn:com:nsoftware:signatureMethod:SHA224");
        else if(TextEquals(name, "SHA256"))
            uri.E("http://www.w3.org/2001/04/xmlenc#sha256");
        else if(TextEquals(name, "SHA384"))
            uri.E("urn:com:nsoftware:signatureMethod:SHA384");
        else if(TextEquals(name, "SHA512"))
            uri.E("http://www.w3.org/2001/04/xmlenc#sha512");
        else if(TextEquals(name, "MD5"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-md5");
    }

    public void w(string name, edM uri) {
        // Maps a signature method name, such as "RSA-SHA256", to its URI; matching is done by
        // TextEquals, and unknown names leave uri untouched.
        if(TextEquals(name, "RSA-SHA1"))
            uri.E("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
        else if(TextEquals(name, "RSA-SHA224"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-sha224");
        else if(TextEquals(name, "RSA-SHA256"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
        else if(TextEquals(name, "RSA-SHA384"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384");
        else if(TextEquals(name, "RSA-SHA512"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
        else if(TextEquals(name, "RSA-MD5"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#rsa-md5");
        else if(TextEquals(name, "DSA-SHA1"))
            uri.E("http://www.w3.org/2000/09/xmldsig#dsa-sha1");
        else if(TextEquals(name, "HMAC-SHA1"))
            uri.E("http://www.w3.org/2000/09/xmldsig#hmac-sha1");
        else if(TextEquals(name, "ECDSA-SHA1"))
            uri.E("http://www.w3.org/2009/xmldsig11#ecdsa-sha1");
        else if(TextEquals(name, "ECDSA-SHA224"))
            uri.E("http://www.w3.org/2009/xmldsig11#ecdsa-sha224");
        else if(TextEquals(name, "ECDSA-SHA256"))
            uri.E("http://www.w3.org/2009/xmldsig11#ecdsa-sha256");
        else if(TextEquals(name, "ECDSA-SHA384"))
            uri.E("http://www.w3.org/2009/xmldsig11#ecdsa-sha384");
        else if(TextEquals(name, "ECDSA-SHA512"))
            uri.E("http://www.w3.org/2009/xmldsig11#ecdsa-sha512");
    }

    public void M(string name, edM uri) {
        // Maps a digest name to a URI with SHA1 as the fallback, so any name not listed, including
        // "SHA1" itself, yields the SHA1 URI.
        if(TextEquals(name, "SHA224"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#sha224");
        else if(TextEquals(name, "SHA256"))
            uri.E("http://www.w3.org/2001/04/xmlenc#sha256");
        else if(TextEquals(name, "SHA384"))
            uri.E("http://www.w3.org/2001/04/xmldsig-more#sha384");
        else if(TextEquals(name, "SHA512"))
            uri.E("http://www.w3.org/2001/04/xmlenc#sha512");
        else
            uri.E("http://www.w3.org/2000/09/xmldsig#sha1");
    }

    public string GetCipherName(string uri) {
        // Maps a block cipher URI to its short name; anything unrecognised returns "3DES", the
        // same result as the tripledes-cbc URI.
        if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc"))
            return "3DES";
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc"))
            return "AES128";
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc"))
            return "AES192";
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc"))
            return "AES256";
        else if(TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc"))
            return "DES";
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm"))
            return "AES128GCM";
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm"))
            return "AES192GCM";
        else if(TextEquals(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm"))
            return "AES256GCM";
        else
            return "3DES";
    }

    public void B(string qualifiedName, edM prefix, edM localName) {
        // Both outputs start as the full qualified name and are then cut at the position ak(":")
        // returns. For "ds:Signature" that position is 2, so localName gets aN(3) and prefix gets
        // S(0, 2). ":x" takes the zero branch, which drops the leading colon and calls k() on
        // prefix, and a negative result keeps the whole name as localName.
        localName.E(qualifiedName);
        prefix.E(qualifiedName);
        
        int colon = localName.ak(":");
        if(colon > 0) {
            localName.aN(colon + 1);
            prefix.S(0,colon);
        }
        else if(colon == 0) {
            localName.aN(1);
            prefix.k();
        }
        else {
            prefix.k();
        }
    }

    public void o(string text, string separator, edd items) {
        edM item = new edM();
        edx tokenizer = new edx();
        // items.C() runs first, so the list holds only this call's tokens; each token passes
        // through u() and is kept only when its n() is then positive.
        items.C();
        tokenizer.E(text, separator);
        while(tokenizer.B()) {
            item.E(tokenizer.E());
            item.u();
            if(item.n() > 0) 
                items.Tr(item.j());
        }
    }

    public static bool TextEquals(string value, string other) {
        // Static, and allocates its own buffer on each call, so it doesn't disturb textBuffer and
        // can serve the static IsRsaOaep; the comparison itself is edM.aT.
        edM buffer = new edM();
        buffer.E(value);
        return buffer.aT(other);
    }

    public bool X(string value, string other) {
        // Works like TextEquals but compares with edM.aW and is an instance method.
        edM buffer = new edM();
        buffer.E(value);
        return buffer.aW(other);
    }

    public bool t(string value, string other) {
        // Uses the shared textBuffer, unlike TextEquals and X.
        textBuffer.E(value);
        return textBuffer.aS(other);
    }

    public string a(string format, string arg0) {
        // Hands each placeholder and its argument to textBuffer.w, and reads the result back with
        // j() before any other call reuses the buffer.
        textBuffer.E(format);
        textBuffer.w("{0}", arg0);
        return textBuffer.j();
    }

    public string a(string format, string arg0, string arg1) {
        textBuffer.E(format);
        textBuffer.w("{0}", arg0);
        textBuffer.w("{1}", arg1);
        return textBuffer.j();
    }

    public string D(string text, string suffix) {
        textBuffer.E(text);
        textBuffer.M(suffix);
        return textBuffer.j();
    }

    /// <summary>
    /// When start is at or past the text's n(), the buffer gets k() instead, so aN is never called
    /// with a start beyond the end.
    /// </summary>
    public string z(string text, int start) {
        textBuffer.E(text);
        if(start >= textBuffer.n()) {
            textBuffer.k();
            return textBuffer.j();
        }
        textBuffer.aN( start);
        return textBuffer.j();
    }

    public string j(string text, int start, int end) {
        textBuffer.E(text);
        textBuffer.S(start, end);
        return textBuffer.j();
    }

    /// <summary>
    /// The number goes through a private buffer's S(int) and then into a(format, ...), which uses
    /// textBuffer, so "{0}" in the format receives the number as text.
    /// </summary>
    public string Jv(string format, int number) {
        edM buffer = new edM();
        buffer.S(number);
        return a(format, buffer.j());
    }

    public int F(string text, string search, int start) {
        textBuffer.E(text);
        return textBuffer.k(search, start);
    }

    public static bool IsRsaOaep(string uri) {
        // Returns true for either the XML Encryption 1.0 rsa-oaep-mgf1p URI or the 1.1 rsa-oaep
        // URI.
        if (TextEquals(uri, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p")) return true;
        return TextEquals(uri, "http://www.w3.org/2009/xmlenc11#rsa-oaep");
    }

    /*
     * GETTERS AND SETTERS
     */

    public BBz k() { return this.serializer; }

    /// <summary>
    /// Setting the serializer also enables Log; XmlStreamProcessor.ds() sets it back to null.
    /// </summary>
    public void S(BBz value) { this.serializer = value; }

    /*
     * LOGGING
     */

    public void Log(string message, int level) {
        // Messages are dropped when no serializer is set.
        if(this.serializer != null) this.serializer.e(message, level);
    }

    public void B(string message) {
        // B logs at level 2 and E at level 3.
        this.Log(message, 2);
    }

    public void E(string message) {
        this.Log(message, 3);
    }

    public void Jy(edw target, int value) {
        // If target.Of() already equals value, Ox() is called on the target; otherwise value is
        // passed to R.
        if(target.Of() == value)
            target.Ox();
        else
            target.R(value);
    }
}
}
