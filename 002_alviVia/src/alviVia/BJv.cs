/*
 * Models a version 3 or 4 signature packet: its header fields, a hashed and an unhashed subpacket
 * list, a two-byte digest prefix and up to two signature values. fW parses a body and xs writes
 * one; xs also records hashedLength, which w() returns and which FinishHash and ComputeHash use to
 * size the hashed part. Signing runs t(secretKey,…) then FinishHash then CreateSignature, which
 * stores the prefix and signature values and then sets the issuer key ID. Verifying runs B or
 * n(publicKey,packet), then VerifySignature, which rejects early when the stored prefix disagrees
 * with the new digest.
 */
using System;
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BJv : BJx{
  private int version;
  private int signatureType;
  private int publicKeyAlgorithm;
  private int hashAlgorithm;
  private long creationTime;
  /// <summary>
  /// Length of the body up to and including the hashed subpacket list, as measured by xs or read by
  /// fW; 0 until one of them runs.
  /// </summary>
  private int hashedLength;
  private Bha hashedSubpackets=new Bha();
  private Bha unhashedSubpackets=new Bha();
  /// <summary>
  /// First two digest bytes, stored by CreateSignature and compared by VerifySignature before the
  /// full check.
  /// </summary>
  private edM hashLeft16=new edM();
  /// <summary>
  /// Algorithms 17, 19 and 22 split the signer output across signature1 and signature2; all others
  /// use only signature1 and leave signature2 empty.
  /// </summary>
  private edM signature1=new edM();
  private edM signature2=new edM();
  private edM issuerKeyId=new edM();
  public BJv()
  {
    base.t(2);
    version=4;
    signatureType=0;
    publicKeyAlgorithm=1;
    hashAlgorithm=2;
    hashedLength=0;
    // creationTime is only used for version 3; for version 4, gk reads the type 2 subpacket
    // instead.
    creationTime=BBJ.w();
  }
  public int k()
  {
    M();
    return version;
  }
  public void n(int value)
  {
    // Setting the same version does nothing; any other value must pass CheckVersion (3 or 4)
    // before the field changes.
    if (version!=value)
    {
      CheckVersion(value);
      version=value;
      if (version<=3)w(false);
      z();
    }
  }
  public int g()
  {
    M();
    return signatureType;
  }
  public void S(int value)
  {
    if (signatureType!=value)
    {
      signatureType=value;
      z();
    }
  }
  public int R()
  {
    M();
    return publicKeyAlgorithm;
  }
  public void g(int value)
  {
    if (publicKeyAlgorithm!=value)
    {
      publicKeyAlgorithm=value;
      z();
    }
  }
  public int q()
  {
    M();
    return hashAlgorithm;
  }
  public void M(int value)
  {
    if (hashAlgorithm!=value)
    {
      hashAlgorithm=value;
      z();
    }
  }
  public Bha C()
  {
    M();
    return hashedSubpackets;
  }
  public Bha o()
  {
    M();
    return unhashedSubpackets;
  }
  public byte[] S()
  {
    M();
    return hashLeft16.Y();
  }
  public int i()
  {
    M();
    return hashLeft16.n();
  }
  public void o(byte[] data,int length)
  {
    hashLeft16.F(data,length);
    z();
  }
  public byte[] a()
  {
    M();
    return signature1.Y();
  }
  public int u()
  {
    M();
    return signature1.n();
  }
  public byte[] n()
  {
    M();
    return signature2.Y();
  }
  public int F()
  {
    M();
    return signature2.n();
  }
  public int w()
  {
    M();
    base.n();
    return hashedLength;
  }
  public void t(int algorithm)
  {
    // Always adds a type 2 time subpacket stamped with BBJ.w() to the hashed list. For algorithm
    // values 16 through 19 it also adds hashed subpackets of types 11, 21, 22, 30 and 23, in that
    // order.
    Bet timePacket=(Bet)CreateSubpacket(2,false);
    timePacket.xb(BBJ.w());
    hashedSubpackets.Add(timePacket);
    if ((algorithm<=19)&&(algorithm>=16))
    {
      Bew symmetricPacket=(Bew)CreateSubpacket(11,false);
      // When ewY.vdr is set, each symmetric algorithm in BBJ.i() must pass BBJ.n against BBJ.V();
      // the first one that fails throws ewr 125 with its name.
      if (ewY.vdr)
      {
        byte[] symmetricAlgorithms=BBJ.i();
        for (int i=0;i<symmetricAlgorithms.Length;i++)
        {
          if (!BBJ.n(BBJ.V(),symmetricAlgorithms[i]))
          {
            throw new ewr(125,BBJ.HW(symmetricAlgorithms[i])+" is not a FIPS compliant algorithm.");
          }
        }
      }
      symmetricPacket.II(BBJ.i(),BBJ.B());
      hashedSubpackets.Add(symmetricPacket);
      Bed hashPacket=(Bed)CreateSubpacket(21,false);
      // Same check for hash algorithms against BBJ.D(), throwing ewr 126.
      if (ewY.vdr)
      {
        byte[] hashAlgorithms=BBJ.F();
        for (int i=0;i<hashAlgorithms.Length;i++)
        {
          if (!BBJ.n(BBJ.D(),hashAlgorithms[i]))
          {
            throw new ewr(126,BBJ.HD(hashAlgorithms[i])+" is not a FIPS compliant algorithm.");
          }
        }
      }
      hashPacket.II(BBJ.F(),BBJ.H());
      hashedSubpackets.Add(hashPacket);
      Beg compressionPacket=(Beg)CreateSubpacket(22,false);
      compressionPacket.II(BBJ.M(),BBJ.S());
      hashedSubpackets.Add(compressionPacket);
      Bev featuresPacket=(Bev)CreateSubpacket(30,false);
      byte[] flag={1};
      featuresPacket.II(flag,1);
      hashedSubpackets.Add(featuresPacket);
      Beu keyServerPacket=(Beu)CreateSubpacket(23,false);
      // The one-byte flag array is reused: it holds 1 for the type 30 subpacket and 128 for the
      // type 23 subpacket.
      flag[0]=128;
      keyServerPacket.II(flag,1);
      hashedSubpackets.Add(keyServerPacket);
    }
  }
  /// <summary>
  /// Verifies against a hash the caller has already fed with the signed data; FinishHash appends
  /// this packet's trailer and finalises the hash into digest.
  /// </summary>
  public bool B(BJY publicKey,eJf hash)
  {
    edw digest=new edw();
    FinishHash(hash,digest);
    return VerifySignature(publicKey,digest.Or(),digest.Of());
  }
  /// <summary>
  /// Builds a fresh hash over the public key and the target packet through ComputeHash, then
  /// verifies it.
  /// </summary>
  public bool n(BJY publicKey,BJx packet)
  {
    edw digest=new edw();
    ComputeHash(publicKey,packet,digest);
    return VerifySignature(publicKey,digest.Or(),digest.Of());
  }
  public void t(BJo secretKey,string passphrase,bool useVersion3,eJf hash)
  {
    edw digest=new edw();
    // The version must be fixed before hashing, because FinishHash hashes a different trailer for
    // versions 3 and 4. Without useVersion3, the version is taken from ((BJY)secretKey).S().
    if (useVersion3)
    {
      n(3);
    }
    else
    {
      n(((BJY)secretKey).S());
    }
    FinishHash(hash,digest);
    CreateSignature(secretKey,passphrase,digest.Or(),digest.Of());
  }
  public byte[] L()
  {
    // Version 3 keeps the issuer ID in its own field; version 4 reads the type 16 subpacket and
    // returns ewo.j when there is none.
    if (k()==3)return issuerKeyId.Y();
    else
    {
      BeC issuer=(BeC)FindSubpacket(16);
      return issuer==null?ewo.j:issuer.Y();
    }
  }
  /// <summary>
  /// Updates the type 16 subpacket if FindSubpacket finds one in either list; otherwise appends a
  /// new one to the unhashed list. issuerKeyId is set too, so version 3 output carries the same ID.
  /// </summary>
  public void t(byte[] keyId,int length)
  {
    BeC existing=(BeC)FindSubpacket(16);
    if (existing==null)
    {
      BeC issuer=(BeC)CreateSubpacket(16,false);
      issuer.IK(keyId,length);
      o().Add(issuer);
    }
    else
    {
      existing.IK(keyId,length);
    }
    issuerKeyId.F(keyId,length);
    z();
  }
  public long gk()
  {
    // Version 3 returns the stored field; version 4 returns 0 when no type 2 subpacket exists.
    if (k()==3)return creationTime;
    else
    {
      Bet packet=(Bet)FindSubpacket(2);
      return packet==null?0:packet.i();
    }
  }
  public uint gg()
  {
    if (k()==3)return 0;
    else
    {
      BeK packet=(BeK)FindSubpacket(9);
      return packet==null?0:packet.j();
    }
  }
  public bool gp()
  {
    return (k()==3)?false:(FindSubpacket(27)!=null);
  }
  public int gb()
  {
    // Returns 15 for version 3 or when there is no type 27 subpacket; otherwise the first data
    // byte, masked to 0–255.
    if (k()==3)return 15;
    else
    {
      Beo packet=(Beo)FindSubpacket(27);
      return (packet==null)?15:packet.B()[0]&0xff;
    }
  }
  public int gd()
  {
    Bev packet=(Bev)FindSubpacket(30);
    return (packet==null)?0:packet.B()[0]&0xff;
  }
  public int gR()
  {
    if (k()==3)return 0;
    else
    {
      Bee packet=(Bee)FindSubpacket(29);
      return (packet==null)?0:packet.j();
    }
  }
  /// <summary>
  /// Appends the bytes of the type 11 subpacket to output, or BBJ.V() when there is no such
  /// subpacket.
  /// </summary>
  public void V(edM output)
  {
    if (k()==3)
    {
      output.a(BBJ.V());
    }
    Bew packet=(Bew)FindSubpacket(11);
    if (packet==null)
    {
      output.a(BBJ.V());
    }
    else
    {
      output.i(packet.B(),packet.n());
    }
  }
  /// <summary>
  /// Like V, but for the type 21 subpacket, with BBJ.D() as the fallback.
  /// </summary>
  public void C(edM output)
  {
    if (k()==3)
    {
      output.a(BBJ.D());
    }
    Bed packet=(Bed)FindSubpacket(21);
    if (packet==null)
    {
      output.a(BBJ.D());
    }
    else
    {
      output.i(packet.B(),packet.n());
    }
  }
  /// <summary>
  /// Like V, but for the type 22 subpacket, with the 4 bytes of BPv.j as the fallback.
  /// </summary>
  public void L(edM output)
  {
    if (k()==3)
    {
      output.i(BPv.j,4);
    }
    Beg packet=(Beg)FindSubpacket(22);
    if (packet==null)
    {
      output.i(BPv.j,4);
    }
    else
    {
      output.i(packet.B(),packet.n());
    }
  }
  private void CheckVersion(int value)
  {
    // Any value other than 3 or 4 throws ewr 108. It is called before every hash, sign, verify,
    // write and parse.
    if ((value!=3)&&(value!=4))
    {
      edM message=new edM();
      message.E("Do not support version ");
      message.S(value);
      message.M("  signature packet");
      throw new ewr(108,message.j());
    }
  }
  /// <summary>
  /// Searches the hashed list before the unhashed one, so a hashed subpacket of the same type
  /// wins.
  /// </summary>
  private BJx FindSubpacket(int type)
  {
    Bha list=C();
    for (int i=0;i<list.Count;i++)
    {
      BJx packet=(BJx)list[i];
      if (packet.S()==type)
      {
        return packet;
      }
    }
    list=o();
    for (int j=0;j<list.Count;j++)
    {
      BJx packet=(BJx)list[j];
      if (packet.S()==type)
      {
        return packet;
      }
    }
    return null;
  }
  private bool VerifySignature(BJY publicKey,byte[] digest,int length)
  {
    CheckVersion(k());
    // Returns false without calling BBJ.X when the digest is shorter than 2 bytes, the stored
    // prefix is not exactly 2 bytes, or either prefix byte differs, e.g. stored 3A 7F against
    // digest 3A 80.
    if ((length<2)||(i()!=2))return false;
    else if ((digest[0]!=S()[0])||(digest[1]!=S()[1]))return false;
    else
    {
    object key=publicKey.bL();
    bool result=false;
    result=BBJ.X(key,a(),u(),n(),F(),digest,length,
            BBJ.HD(q()));
    return result;}
  }
  private void CreateSignature(BJo secretKey,string passphrase,byte[] digest,int length)
  {
    CheckVersion(k());
    // The prefix is stored before the key is unlocked, so it changes even if unlocking or signing
    // then throws.
    o(digest,2);
    try
    {
    object key=secretKey.o(passphrase);
    int algorithm=R();
    edM output=new edM();
    BBJ.n(key,digest,length,
                   BBJ.HD(q()),output);
    switch (algorithm)
    {
      case 17:
      case 19:
      case 22:
        // The output is halved: a 64-byte result gives two 32-byte values, and an odd length such
        // as 65 gives 32 and 33 bytes, with the extra byte in signature2.
        int half=output.n()/2;
        signature1.F(output.Y(),half);
        signature2.F(output.aO(half),output.n()-half);
        break;
      default:
        signature1.F(output.Y(),output.n());
        signature2.k();
        break;
    }
  }
  catch (System.Security.Cryptography.CryptographicException ex)
    {
    // A CryptographicException from unlocking or signing becomes ewr 120, wrapping the original
    // exception.
    throw new ewr(ex,120,BBJ.DU(120));
    }
    // The issuer key ID is written only after signing succeeded, through t(keyId,length).
    edM keyData=new edM();
    secretKey.w(keyData);
    t(keyData.Y(),keyData.n());
  }
  private void FinishHash(eJf hash,edw digest)
  {
    if (hash==null)throw new ewr(508,"hash is null, should not happen!");
    CheckVersion(k());
    byte[] trailer=new byte[2];
    try
    {
    edM buffer=new edM();
    // Version 4 hashes the first w() body bytes, then 04 FF, then that length as 4 bytes, so a
    // 30-byte hashed part adds 30 bytes, 04 FF and the value 30. Version 3 hashes only the
    // signature type as 1 byte and the creation time.
    if (k()==4)
    {
      trailer[0]=4;
      trailer[1]=0xff;
      BBJ.M(hash,base.n(),0,w());
      BBJ.E(hash,trailer,2);
      BJx.w(buffer,w(),4);
    }
    else if (k()==3)
    {
      BJx.w(buffer,g(),1);
      BJx.E(buffer,gk());
    }
    BBJ.P(hash,buffer.Y(),buffer.n());
    BBJ.o(hash,digest);
  }
  catch (System.Security.Cryptography.CryptographicException ex)
    {
    throw new ewr(ex);
    }
  }
  private void ComputeHash(BJY publicKey,BJx packet,edw digest)
  {
    CheckVersion(k());
    BJx target=packet;
    edM buffer=new edM();
    try
    {
    // Room for five types; CheckSignatureType reads only as many entries as it is given.
    int[] allowedTypes=new int[5];
    byte[] header=new byte[2];
    eJf hash=BBJ.j(q());
    // Every target except type 11 starts the hash with 0x99, the public key body length in 2
    // bytes, and that body.
    if (target.S()!=11)
    {
        header[0]=(byte)0x99;
        BBJ.E(hash,header,1);
        buffer.k();
        BJx.w(buffer,publicKey.fK(),2);
        BBJ.E(hash,buffer.Y(),buffer.n());
        BBJ.E(hash,publicKey.n(),publicKey.fK());
    }
    // Type 13 targets need signature types 16–19. Version 4 frames the target with 0xB4 and its
    // length in 4 bytes; version 3 hashes the target body alone.
    if (target.S()==13)
    {
      allowedTypes[0]=16;
      allowedTypes[1]=17;
      allowedTypes[2]=18;
      allowedTypes[3]=19;
      header[0]=unchecked((byte)0xB4);
      CheckSignatureType(allowedTypes,4);
      if (k()==4)
      {
        BBJ.E(hash,header,1);
        buffer.k();
        BJx.w(buffer,target.i(),4);
        BBJ.E(hash,buffer.Y(),buffer.n());
      }
      BBJ.E(hash,target.n(),target.i());
    }
    else if ((target.S()==6)||(target.S()==14)||(target.S()==5)||(target.S()==7))
    {
      allowedTypes[0]=24;
      allowedTypes[1]=25;
      allowedTypes[2]=40;
      allowedTypes[3]=32;
      allowedTypes[4]=31;
      CheckSignatureType(allowedTypes,5);
      if ((g()==24)||(g()==25)||(g()==40))
      {
        header[0]=unchecked((byte)0x99);
        BJY subkey=(BJY)target;
        BBJ.E(hash,header,1);
        buffer.k();
        BJx.w(buffer,subkey.fK(),2);
        BBJ.E(hash,buffer.Y(),buffer.n());
        BBJ.E(hash,subkey.n(),subkey.fK());
      }
    }
    else if (target.S()==11)
    {
      // Type 11 targets need signature type 0 or 1 and skip the public key prefix hashed above.
      allowedTypes[0]=0;
      allowedTypes[1]=1;
      BJg literal=(BJg)target;
      CheckSignatureType(allowedTypes,2);
      BBJ.E(hash,literal.w(),literal.M());
    }
    else
    {
      // Any other target packet type throws ewr 112.
      throw new ewr(112,"Unsupported signature type.");
    }
    // Same trailer as FinishHash, so both paths produce the same digest for the same signed bytes.
    if (k()==4)
    {
      header[0]=4;
      header[1]=0xff;
      BBJ.E(hash,base.n(),w());
      BBJ.E(hash,header,2);
      buffer.k();
      BJx.w(buffer,w(),4);
    }
    else if (k()==3)
    {
      buffer.k();
      BJx.w(buffer,g(),1);
      BJx.E(buffer,gk());
    }
    BBJ.P(hash,buffer.Y(),buffer.n());
    BBJ.o(hash,digest);
  }
  catch (System.Security.Cryptography.CryptographicException ex)
    {
    throw new ewr(ex);
    }
  }
  /// <summary>
  /// Returns at the first entry among the first count that equals g(); a null array or no match
  /// throws ewr 111.
  /// </summary>
  private void CheckSignatureType(int[] types,int count)
  {
    if (types!=null)
    {
      for (int i=0;i<count;i++)
      {
        if (g()==types[i])return;
      }
    }
    throw new ewr(111,"Unexpected signature type.");
  }
  protected internal override void xs(edM output)
  {
    // Fields go out in wire order. Version 3 puts the byte 5 after the version and places creation
    // time and issuer key ID before the algorithms; version 4 writes both subpacket lists after
    // the algorithms.
    CheckVersion(version);
    BJx.w(output,version,1);
    if (version==3)
    {
      BJx.w(output,5,1);
    }
    BJx.w(output,signatureType,1);
    if (version==3)
    {
      BJx.E(output,creationTime);
      BJx.j(output,issuerKeyId.Y(),issuerKeyId.n());
    }
    BJx.w(output,publicKeyAlgorithm,1);
    BJx.w(output,hashAlgorithm,1);
    if (version==4)
    {
      WriteSubpackets(output,hashedSubpackets);
      // hashedLength is output.n() taken right after the hashed list, so if output started empty
      // it counts everything from the version byte through that list.
      hashedLength=output.n();
      WriteSubpackets(output,unhashedSubpackets);
    }
    // The prefix bytes are written raw, and each non-empty signature value goes through BJx.P.
    output.i(hashLeft16.Y(),hashLeft16.n());
    if (signature1.n()>0)
    {
      BJx.P(output,signature1.Y(),signature1.n());
    }
    if (signature2.n()>0)
    {
      BJx.P(output,signature2.Y(),signature2.n());
    }
  }
  protected internal override void fW()
  {
    // Reads fields in the same order xs writes them; for version 3, the byte after the version
    // must be 5 or ewr 105 is thrown.
    version=base.H(1);
    CheckVersion(version);
    if (version==3)
    {
      if (base.H(1)!=5)
      {
        throw new ewr(105,"Unexpected data.");
      }
    }
    signatureType=base.H(1);
    if (version==3)
    {
      creationTime=cM();
      issuerKeyId.k();
      M(issuerKeyId);
    }
    publicKeyAlgorithm=base.H(1);
    hashAlgorithm=base.H(1);
    if (version==4)
    {
      // The lists are cleared first, so parsing twice does not append duplicates.
      hashedSubpackets.Clear();
      ReadSubpackets(hashedSubpackets);
      // cj() is taken right after the hashed list is read, the same point at which xs measures
      // hashedLength.
      hashedLength=cj();
      unhashedSubpackets.Clear();
      ReadSubpackets(unhashedSubpackets);
    }
    hashLeft16.k();
    a(hashLeft16,2);
    // Both signature values are cleared before reading, so a missing second value leaves
    // signature2 empty rather than holding an older one.
    signature1.k();
    if (cF())
    {
      base.C(signature1);
    }
    signature2.k();
    if (cF())
    {
      base.C(signature2);
    }
  }
  private void ReadSubpackets(Bha list)
  {
    // Each entry's length counts its type byte. Below 192 it is one byte, and 224–254 are also
    // taken as is. 192–223 combines with the next byte as ((first−192)<<8)+second+192, e.g. C1 05
    // gives 256+5+192 = 453. 255 is followed by a 4-byte length read by BBJ.k.
    k(2);
    int length=base.H(2);
    if (length>0)
    {
      k(length);
      int end=xru+length;
      while (xru<end)
      {
        int size=base.n()[xru++]&0xff;
        if ((size>=192)&&(size<=223))
        {
          if (xru>=end)throw new ewr(105,"Unexpected data.");
          size=(size-192<<8)+(base.n()[xru++]&0xff)+192;
        }
        else if (size==255)
        {
          if (end-xru<4)throw new ewr(105,"Unexpected data.");
          size=BBJ.k(base.n(),xru,4);
          xru+=4;
        }
        // The length must be at least 1 for the type byte and must fit in what remains of the
        // list; otherwise ewr 105 is thrown.
        if ((size<1)||(size>end-xru))
        {
          throw new ewr(105,"Unexpected data.");
        }
        byte typeByte=base.n()[xru++];
        // The low 7 bits select the subpacket class, and BBJ.w(typeByte,7) gives the second
        // argument of CreateSubpacket.
        BJx subpacket=CreateSubpacket(typeByte&0x7f,BBJ.w(typeByte,7));
        // The type byte is removed from the size, so the subpacket gets only its data bytes.
        size--;
          subpacket.i(ewa.B(base.n(),xru,size),size);
        xru+=size;
        list.Add(subpacket);
      }
    }
  }
  private static void WriteSubpackets(edM output,Bha list)
  {
    edM data=new edM();
    edM body=new edM();
    for (int i=0;(list!=null)&&(i<list.Count);i++)
    {
      BJx subpacket=(BJx)list[i];
      if (!subpacket.j())throw new ewr(106,BBJ.DU(106));
      body.F(subpacket.n(),subpacket.i());
      // size adds 1 for the type byte: a 250-byte body gives 251, then extra 59, written as C0 3B.
      // 8383 is the largest value two bytes can hold: (31<<8)+255+192.
      int size=body.n()+1;
      if (size>8383)
      {
        data.aa(unchecked((byte)0xff));
        BBJ.H(data,size,4);
      }
      else if (size>=192)
      {
        int extra=size-192;
        data.aa((byte)((extra>>8)+192));
        data.aa((byte)(extra&0xff));
      }
      else
      {
        data.aa((byte)(size&0xff));
      }
      byte typeByte=((byte)(subpacket.S()&0xff));
      // Bit 7 of the type byte is the counterpart of the flag that ReadSubpackets passes to
      // CreateSubpacket.
      if (subpacket.a())typeByte|=unchecked((byte)0x80);
      data.aa(typeByte);
      data.i(body.Y(),body.n());
    }
    // The whole list is prefixed with its total byte length in 2 bytes, the length ReadSubpackets
    // reads first.
    BJx.w(output,data.n(),2);
    output.i(data.Y(),data.n());
  }
  private static BJx CreateSubpacket(int type,bool critical)
  {
    // The named subclasses all pass false to their own constructors, so only the plain BJx
    // fallback for unknown types keeps the critical argument.
    BJx packet=null;
    switch (type)
    {
      case 2:
        packet=new Bet();
        break;
      case 3:
        packet=new Bex();
        break;
      case 4:
        packet=new BeL();
        break;
      case 5:
        packet=new BJz();
        break;
      case 6:
        packet=new Bei();
        break;
      case 7:
        packet=new BeN();
        break;
      case 9:
        packet=new BeK();
        break;
      case 10:
        packet=new Beh();
        break;
      case 11:
        packet=new Bew();
        break;
      case 12:
        packet=new BeP();
        break;
      case 16:
        packet=new BeC();
        break;
      case 20:
        packet=new BeJ();
        break;
      case 21:
        packet=new Bed();
        break;
      case 22:
        packet=new Beg();
        break;
      case 23:
        packet=new Beu();
        break;
      case 24:
        packet=new Bef();
        break;
      case 25:
        packet=new BeY();
        break;
      case 26:
        packet=new Beq();
        break;
      case 27:
        packet=new Beo();
        break;
      case 28:
        packet=new Bea();
        break;
      case 29:
        packet=new Bee();
        break;
      case 30:
        packet=new Bev();
        break;
      case 31:
        packet=new BeB();
        break;
      case 32:
        packet=new BeS();
        break;
      case 33:
        packet=new BeM();
        break;
      default:
        packet=new BJx();
        packet.n(type,critical);
        break;
    }
    return packet;
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n\tVersion: ");
    v.S(k());
    v.M("\r\n\tSignature Type: ");
    v.S(g());
    v.M(", ");
    v.M(BBJ.DC(g()));
    v.M("\r\n\tPublic-key Algorithm: ");
    v.M(BBJ.HH(R()));
    v.M("\r\n\tHash Algorithm: ");
    v.M(BBJ.HD(q()));
    // Subpacket lists are printed only for version 4; creation time and issuer key ID only for
    // version 3.
    if (k()==4)
    {
      BJx.V("Hashed Subpacket",C(),v);
      BJx.V("Unhashed Subpacket",o(),v);
    }
    else if (k()==3)
    {
      v.M("\r\n\tCreation Time: ");
      BBJ.i(gk(),"dd-MMM-yyyy HH:mm:ss",v);
      v.M("\r\n\tIssuer KeyId: ");
      BBJ.g(L(),8,v);
    }
    v.M("\r\n\tLeft 16 bits Hash: ");
    BBJ.g(S(),i(),v);
    if (u()>0)
    {
      v.M("\r\n\tSigned Data1: ");
      BBJ.g(a(),u(),v);
    }
    if (F()>0)
    {
      v.M("\r\n\tSigned Data2: ");
      BBJ.g(n(),F(),v);
    }
    return v.j();
  }
}}
