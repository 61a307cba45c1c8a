/*
 * Parses an XML Encryption EncryptedKey or EncryptedData element into string fields and writes one
 * back out as XML. t picks the root path from isKey, reads the root attributes, the
 * EncryptionMethod details and CipherValue, hands the KeyInfo child to jtm, and, for keys only,
 * gathers the ReferenceList URIs into e. j writes everything up to an open CipherValue, Y writes
 * the closing tags and the ReferenceList, and w joins them with P between. Clone builds a fresh
 * instance and copies the fields across.
 */
using System;

namespace alviVia
{
  ///<summary>
  /// Container class for an EncryptedKey or EncryptedData element.
  ///</summary>
  internal sealed class JLK : JLB, ICloneable
  {
    /// <summary>
    /// True for an EncryptedKey and false for an EncryptedData; j and Y choose the element name
    /// from it, and t sets it from isKey.
    /// </summary>
    public bool jtp;
    public JoP d = new JoP();
    public JoP jtl = new JoP();
    public JoP gFd = new JoP();
    public JoP O = new JoP();
    public JLL jtm = new JLL();
    public JoP P = new JoP();
    public JoP jtn = new JoP();
    public JoP M = new JoP();
    public JoP U = new JoP();
    /// <summary>
    /// Reference IDs of an EncryptedKey; Y writes each one back as URI="#id".
    /// </summary>
    public Joe e = new Joe();
    public JoP jto = new JoP();

    public JLK()
    {
      IO();
    }

    /// <summary>
    /// The constructor calls this, so a new instance has jtp false and serializes as EncryptedData
    /// until t or a caller sets jtp.
    /// </summary>
    public override void IO()
    {
      d.H();
      gFd.H();
      jtl.H();
      O.H();
      P.H();
      jto.H();
      jtm.IO();
      this.M.H();
      U.H();
      this.e.w();
      jtp = false;
    }

    /// <summary>
    /// The lookups depend on isKey: MimeType is read only for data, while DigestMethod, MGF and
    /// OAEPparams under EncryptionMethod are read only for keys.
    /// </summary>
    public void t(string xml, bool isKey)
    {
      jtp = isKey;
      JoP rootPath = new JoP();
      if (isKey)
      {
        // The {0} slot is filled with "" for attributes on the root itself and with a child path
        // such as "/EncryptionMethod" otherwise.
        rootPath.M("/EncryptedKey{0}");
      }
      else
      {
        rootPath.M("/EncryptedData{0}");
      }

      oB parser = new oB(null, new object());
      parser.ik(true);
      parser.Ib(xml);

      B(parser, this.ff(rootPath.F(), ""), "Id", d);
      B(parser, this.ff(rootPath.F(), ""), "Type", O);
      if (!isKey)
      {
        B(parser, this.ff(rootPath.F(), ""), "MimeType", jtn);
      }
      B(parser, this.ff(rootPath.F(), "/EncryptionMethod"), "Algorithm", gFd);
      if (isKey)
      {
        B(parser, this.ff(rootPath.F(), "/EncryptionMethod/DigestMethod"), "Algorithm", jtl);
        B(parser, this.ff(rootPath.F(), "/EncryptionMethod/MGF"), "Algorithm", this.M);
        V(parser, this.ff(rootPath.F(), "/EncryptionMethod/OAEPparams"), U);
      }

      // KeyInfo is delegated with no owner, no certificate and requireKey false, so jtm loads no
      // certificate and reports no errors here.
      jtm.k(null, parser, xml, this.ff(rootPath.F(), ""), null, false);
      V(parser, this.ff(rootPath.F(), "/CipherData/CipherValue"), P);

      // Only keys carry a ReferenceList; its children are visited by 1-based position, so [1]
      // through [count].
      if (isKey && parser.iz("/EncryptedKey/ReferenceList/DataReference"))
      {
        parser.Bi("/EncryptedKey/ReferenceList");
        for (int count = parser.yr(), i = 0; i < count; i++)
        {
          JoP uri = new JoP();
          B(parser, fO("/EncryptedKey/ReferenceList/[{0}]", i + 1), "URI", uri);
          // Empty URIs are skipped, and a "#" prefix is handled before storing, because Y adds the
          // "#" again when writing.
          if (uri.L() > 0)
          {
            if (uri.wM(0) == '#')
            {
              uri.F(1);
            }
            this.e.mI(uri.F());
          }
        }
      }
    }

    /// <summary>
    /// Writes only the opening part and leaves CipherValue open, so the caller must write the
    /// cipher text next and then call Y.
    /// </summary>
    public void j(JoP output)
    {
      JoP element = new JoP();
      if (jtp)
      {
        element.M("EncryptedKey");
      }
      else
      {
        element.M("EncryptedData");
      }

      JoP id = new JoP();
      if (d.L() > 0)
      {
        // The trailing space after Id keeps the xmlns attribute written next from running into it.
        id.M(this.ff("Id=\"{0}\" ", d.F()));
      }

      JoP type = new JoP();
      if (O.L() > 0)
      {
        type.M(this.ff("Type=\"{0}\"", O.F()));
      }

      output.j(this.g("<{0} {1}", element.F(), id.F()));
      if (type.L() == 0)
      {
        output.j(this.ff("xmlns='{0}'", "http://www.w3.org/2001/04/xmlenc#"));
      }
      else
      {
        output.j(this.g("xmlns='{0}' {1}", "http://www.w3.org/2001/04/xmlenc#", type.F()));
      }

      if (!jtp && jtn.L() > 0)
      {
        output.j(this.ff(" MimeType=\"{0}\"", jtn.F()));
      }
      output.j(" >");

      // EncryptionMethod is written only when gFd is non-empty; a key gets a full element with
      // optional children, and data gets a self-closing one.
      if (gFd.L() > 0)
      {
        if (jtp)
        {
          JoP algorithm = new JoP();
          algorithm.M(gFd.F());
          // For a key, the algorithm written can be replaced by the xmlenc11 RSA-OAEP identifier,
          // depending on the checks on jtl and M.
          if (JLB.g(algorithm.F(), ""))
          {
            if (JLB.g(jtl.F(), "") || JLB.g(jtl.F(), ""))
            {
              algorithm.M("http://www.w3.org/2009/xmlenc11#rsa-oaep");
            }
            if (this.M.L() > 0 && !JLB.g(this.M.F(), ""))
            {
              algorithm.M("http://www.w3.org/2009/xmlenc11#rsa-oaep");
            }
          }
          output.j(this.ff("<EncryptionMethod Algorithm=\"{0}\">", algorithm.F()));

          if (jtl.L() > 0 && !JLB.g(jtl.F(), ""))
          {
            output.j(this.g("<ds:DigestMethod xmlns:ds=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2000/09/xmldsig#", jtl.F()));
          }
          if (this.M.L() > 0 && !JLB.g(this.M.F(), ""))
          {
            JoP mgf = new JoP();
            mgf.M(this.g("<xenc11:MGF xmlns:xenc11=\"{0}\" Algorithm=\"{1}\"/>", "http://www.w3.org/2009/xmlenc11#", this.M.F()));
            output.j(mgf.F());
          }
          if (U.L() > 0)
          {
            output.j(this.ff("<OAEPparams>{0}</OAEPparams>", U.F()));
          }
          output.j("</EncryptionMethod>");
        }
        else
        {
          output.j(this.ff("<EncryptionMethod Algorithm='{0}'/>", gFd.F()));
        }
      }

      JoP keyInfo = new JoP();
      // Passing true means prebuilt KeyInfo text held in jtm.p is written once and then cleared.
      jtm.B(keyInfo, true);
      output.j(keyInfo.F());
      output.j("<CipherData><CipherValue>");
    }

    /// <summary>
    /// Must follow j and the cipher text; the ReferenceList is written only for a key that has at
    /// least one reference ID.
    /// </summary>
    public void Y(JoP output)
    {
      JoP element = new JoP();
      if (jtp)
      {
        element.M("EncryptedKey");
      }
      else
      {
        element.M("EncryptedData");
      }

      output.j("</CipherValue></CipherData>");
      if (jtp && this.e.t() > 0)
      {
        output.j("<ReferenceList>");
        for (int i = 0; i < this.e.t(); i++)
        {
          output.j(this.ff("<DataReference URI=\"#{0}\" />", this.e.mQ(i)));
        }
        output.j("</ReferenceList>");
      }
      output.j(this.ff("</{0}>", element.F()));
    }

    public void w(JoP output)
    {
      j(output);
      output.j(P.F());
      Y(output);
    }

    /// <summary>
    /// The KeyInfo fields are copied one by one into the new instance's own jtm rather than sharing
    /// the object, so the clone can be changed on its own.
    /// </summary>
    public object Clone()
    {
      JLK copy = new JLK();
      copy.d.M(d.F());
      copy.gFd.M(gFd.F());
      copy.jtl.M(jtl.F());
      copy.M.M(this.M.F());
      copy.U.M(U.F());
      copy.O.M(O.F());
      copy.P.M(P.F());
      for (int i = 0; i < this.e.t(); i++)
      {
        copy.e.mI(this.e.mQ(i));
      }
      copy.jto.M(jto.F());
      copy.jtp = jtp;
      copy.jtm.M.M(jtm.M.F());
      copy.jtm.a.M(jtm.a.F());
      copy.jtm.N.M(jtm.N.F());
      copy.jtm.W.M(jtm.W.F());
      copy.jtm.T.M(jtm.T.F());
      copy.jtm.x.M(jtm.x.F());
      copy.jtm.S.M(jtm.S.F());
      copy.jtm.p.M(jtm.p.F());
      copy.jtm.jtk.M(jtm.jtk.F());
      copy.jtm.j = jtm.j;
      return copy;
    }
  }
}
