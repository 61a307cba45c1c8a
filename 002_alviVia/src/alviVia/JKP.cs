/*
 * Models a signature packet with tag 2, version 3 or 4, and creates and checks its signatures.
 * Version 3 keeps the creation time and issuer key id as fields. Version 4 keeps them in hashed
 * and unhashed subpacket lists, which findSubpacket searches and createSubpacket fills by type.
 * Signing and verifying first build a digest, either from caller-fed data in hashSignatureData or
 * from key, user-id or literal material in hashKeyData, and both paths end with the same trailer.
 * lZ and Ns write and read the body, and lZ also records hashedLength, the part of the body that
 * goes into the digest.
 */
namespace alviVia
{
internal sealed class JKP : JNN{
  private int version=4;
  private int signatureType=0;
  private int publicKeyAlgorithm=1;
  private int hashAlgorithm=2;
  /// <summary>
  /// Byte count of the body from its start through the hashed subpacket list. It is set by lZ and
  /// Ns and read through ff().
  /// </summary>
  private int hashedLength=0;
  private Joi hashedSubpackets=new Joi();
  private Joi unhashedSubpackets=new Joi();
  /// <summary>
  /// First two bytes of the digest; sign stores them and verify compares against them.
  /// </summary>
  private JoP hashLeft16=new JoP();
  /// <summary>
  /// Signature output. For algorithms 17, 19 and 22 this holds the first half and signatureData2
  /// the second; for any other algorithm signatureData2 is empty.
  /// </summary>
  private JoP signatureData1=new JoP();
  private JoP signatureData2=new JoP();
  /// <summary>
  /// Issuer key id for version 3; Qb keeps it in step with subpacket 16.
  /// </summary>
  private JoP issuerKeyId=new JoP();
  /// <summary>
  /// Creation time for version 3; version 4 uses subpacket 2 instead.
  /// </summary>
  private long creationTime;

  /** Constructor **/
  public JKP(){
    // Packet tag 2.
    j(2);
    creationTime=Jiu.q();
  }

  /** Public method **/
  public int X(){
    P();
    return version;
  }
  public void t(int value){
    if(version!=value){ 
      // Rejects anything other than 3 or 4 before the field changes, so a failed call keeps the
      // old version.
      checkVersion(value);
      version=value;
      /** Force v3 signature to use old format of packet tag **/
      if(version<=3) F(false);
      B();
    }
  }
  public int w(){
    P();
    return signatureType;
  }
  public void i(int value){
    if(signatureType!=value){
      signatureType=value;
      B();
    }
  }
  public int n(){
    P();
    return publicKeyAlgorithm;
  }
  public void B(int value){
    if(publicKeyAlgorithm!=value){
      publicKeyAlgorithm=value;
      B();
    }
  }
  public int C(){
    P();
    return hashAlgorithm;
  }
  public void V(int value){
    if(hashAlgorithm!=value){
      hashAlgorithm=value;
      B();
    }
  }
  public Joi j(){
    P();
    return hashedSubpackets;
  }
  public Joi M(){
    P();
    return unhashedSubpackets;
  }
  public byte[] S(){
    P();
    return hashLeft16.t();
  }
  public int t(){
    P();
    return hashLeft16.L();
  }
  public void WZ(byte[] value,int length){
    hashLeft16.V(value,length);
    B();
  }
  public byte[] u(){
    P();
    return signatureData1.t();
  }
  public int g(){
    P();
    return signatureData1.L();
  }
  public byte[] L(){
    P();
    return signatureData2.t();
  }
  public int fI(){
    P();
    return signatureData2.L();
  }
  /// <summary>
  /// Calls R() before returning hashedLength; the hashing code then takes that many bytes of R().
  /// </summary>
  public int ff(){
    P();
    R();
    return hashedLength;
  }

  /// <summary>
  /// Always stamps a creation-time subpacket. For types 16 to 19 it also adds, all to the hashed
  /// list: symmetric, hash and compression preferences, a features byte of 1, and a key-server byte
  /// of 128.
  /// </summary>
  public void F(int type){
    JKi created=(JKi) createSubpacket(2,false);
    created.P(Jiu.q());
    hashedSubpackets.Add(created); 

    if(type<=19 && type>=16){
      JKt symmetricPreferences=(JKt) createSubpacket(11,false);
      /* As we use only fips compliant algorithms */
      if (JY.biq) {
        byte[] algorithms = Jiu.H();
        for (int index = 0; index < algorithms.Length; index++) {
          if (!Jiu.Js(Jiu.i(), algorithms[index])) {
            throw new Jqo(125, Jiu.mW(algorithms[index]) + " is not a FIPS compliant algorithm.");
          }
        }
      }

      symmetricPreferences.B(Jiu.H(),Jiu.t());
      hashedSubpackets.Add(symmetricPreferences);

      JKx hashPreferences=(JKx) createSubpacket(21,false);
      /* As we use only fips compliant algorithms */
      if (JY.biq) {
        byte[] algorithms = Jiu.C();
        for (int index = 0; index < algorithms.Length; index++) {
          if (!Jiu.Js(Jiu.X(), algorithms[index])) {
            throw new Jqo(126, Jiu.mr(algorithms[index]) + " is not a FIPS compliant algorithm.");
          }
        }
      }

      hashPreferences.B(Jiu.C(),Jiu.w());
      hashedSubpackets.Add(hashPreferences);

      JKL compressionPreferences=(JKL) createSubpacket(22,false);
      compressionPreferences.B(Jiu.n(),Jiu.Y());
      hashedSubpackets.Add(compressionPreferences);

      JhP features=(JhP) createSubpacket(30,false);
      byte[] flags={1};
      features.B(flags,1);
      hashedSubpackets.Add(features);

      JKq keyServerPreferences=(JKq) createSubpacket(23,false);
      flags[0]=(byte)128;
      keyServerPreferences.B(flags,1);
      hashedSubpackets.Add(keyServerPreferences);
    }
  }

  /// <summary>
  /// Checks a signature over data the caller has already fed into hash. Qc checks one made by key
  /// over its own packet, and As checks one made by key over signedKey's packet.
  /// </summary>
  public bool Qs(JNa key,xe hash){
    JoJ digest=new JoJ();
    hashSignatureData(hash,digest);
    return verify(key,digest.i(),digest.F());
  }

  public bool Qc(JNa key,JNN packet){
    JoJ digest=new JoJ();
    hashKeyData(key,packet,digest);
    return verify(key,digest.i(),digest.F());
  }

  public bool As(JNa key,JNa signedKey,JNN packet){
    JoJ digest=new JoJ();
    hashKeyData(signedKey,packet,digest);
    return verify(key,digest.i(),digest.F());
  }

  /// <summary>
  /// The version is set before hashing because the trailer that hashSignatureData adds depends on
  /// it.
  /// </summary>
  public void S(JNr secretKey,string passphrase,bool useVersion3,xe hash){
    JoJ digest=new JoJ();
    if(useVersion3){t(3);}
    else{t(secretKey.S());}
    hashSignatureData(hash,digest);
    sign(secretKey,passphrase,digest.i(),digest.F());
  }

  public void Ac(JNr secretKey,string passphrase,JNN packet){
    JoJ digest=new JoJ();
    t(secretKey.S());
    hashKeyData(secretKey,packet,digest);
    sign(secretKey,passphrase,digest.i(),digest.F());
  }

  public void C(JNr secretKey,JNa signedKey,string passphrase,JNN packet){
    JoJ digest=new JoJ();
    t(secretKey.S());
    hashKeyData(signedKey,packet,digest);
    sign(secretKey,passphrase,digest.i(),digest.F());
  }

  /// <summary>
  /// Version 3 reads the field. Version 4 looks for subpacket 16 in either list and returns Jqf.k
  /// when none exists.
  /// </summary>
  public byte[] fe(){
    if(X()==3){return issuerKeyId.t();}
    JKY issuer = (JKY) findSubpacket(16);
    return (issuer==null) ? Jqf.k : issuer.j();
  }
  /// <summary>
  /// A newly created issuer subpacket goes to the unhashed list, so setting it after hashing leaves
  /// the digest unchanged. issuerKeyId is updated as well, so a version 3 body carries the same id.
  /// </summary>
  public void Qb(byte[] value,int length){
    JKY issuer = (JKY) findSubpacket(16);
    if (issuer==null){
      JKY created = (JKY) createSubpacket(16,false);
      created.i(value,length);
      M().Add(created); 
    }
    else{
      issuer.i(value,length);
    }
    issuerKeyId.V(value,length);    
    B();
  }
  /// <summary>
  /// The fingerprint subpacket takes the signature's current version, so call this after t(int)
  /// when both change.
  /// </summary>
  public void QA(byte[] value,int length){
    JKg fingerprint = (JKg) findSubpacket(33);
    if (fingerprint==null){
      JKg created = (JKg) createSubpacket(33,false);
      created.k(X());
      created.j(value,length);
      j().Add(created); 
    }
    else{
      fingerprint.k(X());
      fingerprint.j(value,length);
    }
    B();
  }

  public void QW(byte[] value,int length){
    JKf embedded = (JKf) findSubpacket(32);
    if (embedded==null){
      JKf created = (JKf) createSubpacket(32,false);
      created.B(value,length);
      M().Add(created); 
    }
    else{
      embedded.B(value,length);
    }
    B();
  }
  /// <summary>
  /// Returns 0 for a version 4 signature without subpacket 2.
  /// </summary>
  public long fv(){
    if(X()==3){return creationTime;}
    JKi created= (JKi) findSubpacket(2);
    return (created==null) ? 0 : created.o();
  }
  public uint fO(){
    if(X()==3){return 0;} 
    JKC expiration= (JKC) findSubpacket(9);
    return (expiration==null) ? 0 : expiration.V(); 
  }
  /// <summary>
  /// Zero never creates an expiration subpacket, but an existing one is set to zero rather than
  /// removed.
  /// </summary>
  public void H(uint value){
    JKC expiration= (JKC) findSubpacket(9);
    if (expiration==null && value!=0){
      JKC created= (JKC) createSubpacket(9,false);
      created.a(value);
      j().Add(created);
    }else if (expiration!=null){ 
      expiration.a(value);
    }

    B(); 
  }

  public bool fX(){return (X()!=3 && findSubpacket(27)!=null);}
  /// <summary>
  /// Defaults to 15 for version 3 or when no key-flags subpacket exists. Otherwise it returns the
  /// first flag byte masked to 0..255.
  /// </summary>
  public int fh(){ 
    if(X()==3){return 15;}
    JKr keyFlags= (JKr) findSubpacket(27);
    return (keyFlags==null) ? 15 : keyFlags.F()[0]&0xff; 
  }
  public int fr(){
    JhP features = (JhP) findSubpacket(30);
    return (features==null) ? 0 : features.F()[0]&0xff;
  }

  /// <summary>
  /// Only the low 8 bits are kept; for example, 0x1F3 is stored as 0xF3.
  /// </summary>
  public void D(int value){ 
    byte[] flags = new byte[1];
    flags[0]= (byte)(value&0xff);
    JKr keyFlags= (JKr) findSubpacket(27);
    if (keyFlags==null){
      JKr created= (JKr) createSubpacket(27,false);
      created.B(flags,1);
      j().Add(created); 
    }
    else{ 
      keyFlags.B(flags,1);
    }

    B(); 
  }

  public byte[] fQ(){
    if(X()==3){return Jqf.k;} 
    JKB revocationKey= (JKB) findSubpacket(12);
    return (revocationKey==null) ? Jqf.k : revocationKey.V();
  }

  public void QQ(byte[] value,int length){ 
    JKB revocationKey= (JKB) findSubpacket(12);
    if (revocationKey==null){
      JKB created= (JKB) createSubpacket(12,false);
      created.P(value,length);
      j().Add(created); 
    }
    else{ 
      revocationKey.P(value,length);
    }

    B(); 
  }

  /// <summary>
  /// Creates subpacket 12 in the hashed list if needed and sets its class from value.
  /// </summary>
  public void M(bool value){ 
    JKB revocationKey= (JKB) findSubpacket(12);
    if (revocationKey==null){
      JKB created= (JKB) createSubpacket(12,false);
      created.S(value);
      j().Add(created); 
    }
    else{ 
      revocationKey.S(value);
    }

    B(); 
  }

  /// <summary>
  /// Subpacket 7 is created only to record false; true with no subpacket leaves the lists
  /// unchanged. B() runs in every case.
  /// </summary>
  public void S(bool value){ 
    JKS revocable= (JKS) findSubpacket(7);
    if (revocable==null){
      if(!value){ 
        JKS created= (JKS) createSubpacket(7,false);
        created.D(value);
        j().Add(created); 
      }
    }
    else{ 
      revocable.D(value);
    }

    B(); 
  }

  public int fd(){ 
    if(X()==3){return 0;} 
    JKw reason= (JKw) findSubpacket(29);
    return (reason==null) ? 0 : reason.X(); 
  }

  public void a(int value){ 
    JKw reason= (JKw) findSubpacket(29);
    if (reason==null){
      JKw created= (JKw) createSubpacket(29,false);
      created.j(value);
      j().Add(created); 
    }
    else{ 
      reason.j(value);
    }

    B(); 
  }

  public void k(string value){ 
    JKw reason= (JKw) findSubpacket(29);
    if (reason==null){
      JKw created= (JKw) createSubpacket(29,false);
      created.Y(value);
      j().Add(created); 
    }
    else{ 
      reason.Y(value);
    }

    B(); 
  }

  /// <summary>
  /// Appends the preferred symmetric algorithms: the subpacket's bytes if present, otherwise
  /// Jiu.i(). j and u do the same for hash preferences (Jiu.X()) and compression preferences (4
  /// bytes of JNP.Y).
  /// </summary>
  public void w(JoP value){
    if (X()==3){ value.w(Jiu.i()); }
    JKt preferences= (JKt) findSubpacket(11);
    if (preferences==null){ value.w(Jiu.i()); }
    else{value.B(preferences.F(),preferences.P());}
  }
  public void j(JoP value){
    if (X()==3){ value.w(Jiu.X()); }
    JKx preferences= (JKx) findSubpacket(21);
    if (preferences==null){ value.w (Jiu.X()); }
    else{value.B(preferences.F(),preferences.P());}
  }
  public void u(JoP value){
    if (X()==3){ value.B(JNP.Y,4); }
    JKL preferences= (JKL) findSubpacket(22);
    if (preferences==null){ value.B(JNP.Y,4); }
    else { value.B(preferences.F(),preferences.P());}
  }
  /******************************************************************/

  /** Private method **/
  private void checkVersion(int value){ 
    if(value!=3 && value!=4){
      JoP message=new JoP();
      message.M("Do not support version ");
      message.L(value);
      message.j("  signature packet");
      throw new Jqo(108,message.F());
    }
  }

  /// <summary>
  /// The hashed list is searched before the unhashed one, so a duplicate type in the hashed list
  /// wins.
  /// </summary>
  private JNN findSubpacket(int type){ 
    Joi subpackets= j();
    for(int index=0;index<subpackets.Count;index++){
      JNN subpacket=(JNN)subpackets[index];
      if(subpacket.D()==type){ return subpacket; }
    }
    subpackets=M();
    for(int index=0;index<subpackets.Count;index++){
      JNN subpacket=(JNN)subpackets[index];
      if(subpacket.D()==type){ return subpacket; }
    }
    return null;
  }

  /// <summary>
  /// Fails early, skipping the public-key check, in three cases: the digest is shorter than 2
  /// bytes, the stored left-16 value is not exactly 2 bytes, or the first two bytes differ.
  /// Otherwise both signature parts and the hash name go to Jiu.a.
  /// </summary>
  private bool verify(JNa key,byte[] digest,int length){ 
    checkVersion(X());
    if(length<2 || t()!=2){ return false;}
    if(digest[0]!=S()[0] || digest[1]!=S()[1]){ return false;}
    object publicKey=key.Ud();
    bool valid=false;
    valid=Jiu.a(publicKey,u(),g(),L(),fI(),digest,length,Jiu.mr(C()));
    return valid;

  }

  /// <summary>
  /// The first two digest bytes are stored as left-16 before signing. A CryptographicException from
  /// unlocking the key or signing becomes Jqo 120. The issuer key id is written last through Qb.
  /// </summary>
  private void sign(JNr secretKey,string passphrase,byte[] digest,int length){
    checkVersion(X());
    WZ(digest,2);
    try{
      object privateKey=secretKey.D(passphrase);
      int algorithm=n();
      JoP signature=new JoP();
      Jiu.S(privateKey,digest,length,Jiu.mr(C()),signature);
      // The output is split in half, for example 64 bytes into 32 and 32, and 65 bytes into 32 and
      // 33.
      switch(algorithm){
      case 17:
      case 19:
      case 22:
        int half=signature.L()/2;
        signatureData1.V(signature.t(),half);
        signatureData2.V(signature.wI(half),signature.L()-half);
        break; 
      default :
        signatureData1.V(signature.t(),signature.L()); 
        signatureData2.H();
        break;
      }
    }
    catch(System.Security.Cryptography.CryptographicException error){ throw new Jqo(error,120,Jiu.YP(120)); }
    JoP keyId=new JoP();
    secretKey.L(keyId);
    Qb(keyId.t(),keyId.L());
  }

  /// <summary>
  /// For version 4 the hash gets the first ff() body bytes, then 0x04 0xFF, then ff() as 4 bytes.
  /// For example, a 30-byte hashed part is followed by 04 FF and a 4-byte 30. Version 3 adds only
  /// the type byte and the creation time. Jiu.M then finishes the hash into digest.
  /// </summary>
  private void hashSignatureData(xe hash,JoJ digest){
    if(hash==null) throw new Jqo(508,"hash is null, should not happen!");
    checkVersion(X());

    byte[] trailer = new byte[2]; 
    try{ 
      JoP lengthData=new JoP();
      /** version 4 (start by 0x04 , 0xff **/
      if(X()==4){ 
        trailer[0]=4;
        trailer[1]=255;
        Jiu.o(hash,R(),0,ff()); 
        Jiu.F(hash,trailer,2);
        JNN.E(lengthData,ff(),4); 
      }
      /** version 3 (dont need any other data, timestamp is contained **/
      else if(X() == 3){ JNN.E(lengthData,w(),1);
        JNN.B(lengthData,fv()); 
      }

      Jiu.t(hash,lengthData.t(),lengthData.L());
      Jiu.M(hash,digest);
    } 
    catch(System.Security.Cryptography.CryptographicException error){throw new Jqo(error);} 
  }

  /// <summary>
  /// The hash algorithm comes from C(). Every target except a literal packet (tag 11) starts with
  /// 0x99, a 2-byte key length and the key bytes.
  /// </summary>
  private void hashKeyData(JNa key,JNN packet,JoJ digest){
    checkVersion(X());
    JNN target=packet;
    JoP lengthData=new JoP();
    try{ 
      int[] allowedTypes=new int[5];
      byte[] header=new byte[2];
      xe hash=Jiu.P(C());
      /********* one octet 0x99 packet tag (with length 2octets) of public key contained ******/
      if(target.D()!=11){ 
        header[0]=(byte)0x99;
        Jiu.F(hash,header,1);
        lengthData.H();
        JNN.E(lengthData,key.Nb(),2);
        Jiu.F(hash,lengthData.t(),lengthData.L());
        Jiu.F(hash,key.R(),key.Nb());
      }
      // User-id target (tag 13) accepts types 16 to 19. Version 4 inserts byte 180 and a 4-byte
      // length before the user-id bytes.
      if(target.D() == 13){
        allowedTypes[0]=16;
        allowedTypes[1]=17;
        allowedTypes[2]=18;
        allowedTypes[3]=19;
        header[0]= (byte)(180);
        // Passing a count of 4 keeps the unused fifth slot, still 0, out of the check, so type 0
        // is not accepted here.
        checkSignatureType(allowedTypes,4);
        if(X()==4){ 
          Jiu.F(hash,header,1);
          lengthData.H();
          JNN.E(lengthData,target.i(),4);
          Jiu.F(hash,lengthData.t(),lengthData.L());
        }
        Jiu.F(hash,target.R(),target.i());
      }
      else if(!(target.D()!=6) || target.D()==14 || target.D()==5 ||target.D()==7){
        allowedTypes[0]=24;
        allowedTypes[1]=25;
        allowedTypes[2]=40;
        allowedTypes[3]=32;
        allowedTypes[4]=31;
        checkSignatureType(allowedTypes,5);
        if(w()==24 || w()==25 || w()==40){
          header[0] = (byte)0x99;
          JNa boundKey=(JNa)target; 
          Jiu.F(hash,header,1);
          lengthData.H();
          JNN.E(lengthData,boundKey.Nb(),2);
          Jiu.F(hash,lengthData.t(),lengthData.L());
          Jiu.F(hash,boundKey.R(),boundKey.Nb());
        }
      }
      else if(target.D()==11){ 
        allowedTypes[0]=0;
        allowedTypes[1]=1;
        JNL literal=(JNL) target;
        checkSignatureType(allowedTypes,2);
        Jiu.F(hash,literal.M(),literal.t());
      }
      else { throw new Jqo(112,"Unsupported signature type.");} 

      // for v4, length of hashed data is included
      if(X()==4){
        // Same trailer as hashSignatureData, so both digests end alike.
        header[0]=4;
        header[1]=(byte)255;
        Jiu.F(hash,R(),ff());
        Jiu.F(hash,header,2);
        lengthData.H();
        JNN.E(lengthData,ff(),4);
      }
      else if(X()== 3){
        lengthData.H();
        JNN.E(lengthData,w(),1);
        JNN.B(lengthData,fv());
      }
      Jiu.t(hash,lengthData.t(),lengthData.L());
      Jiu.M(hash,digest);
    }
    catch(System.Security.Cryptography.CryptographicException error){ throw new Jqo(error); } 
  }

  /// <summary>
  /// Only the first count entries are compared, and a null array always throws.
  /// </summary>
  private void checkSignatureType(int[] types,int count){
    if(types!=null){ 
      for(int index=0;index<count;index++){
        if(w()==types[index]){ return; } 
      }
    }
    throw new Jqo(111,"Unexpected signature type."); 
  }

  /// <summary>
  /// Version 3 layout: version, the fixed byte 5 that Ns demands back, type, creation time, issuer
  /// key id, then the two algorithm bytes. Version 4 puts the algorithms right after the type and
  /// follows them with both subpacket lists.
  /// </summary>
  protected internal override void lZ(JoP output){
    checkVersion(version); 
    JNN.E(output,version,1);
    if(version==3){JNN.E(output,5,1); }
    JNN.E(output,signatureType,1); 
    if(version==3){JNN.B(output,creationTime); JNN.D(output,issuerKeyId.t(),issuerKeyId.L());}
    JNN.E(output,publicKeyAlgorithm,1);
    JNN.E(output,hashAlgorithm,1);
    // hashedLength is the output length right after the hashed list, which is the part later fed
    // to the hash.
    if(version==4){writeSubpackets(output,hashedSubpackets);hashedLength=output.L();writeSubpackets(output,unhashedSubpackets);}
    output.B(hashLeft16.t(),hashLeft16.L());
    // Empty signature parts are not written, which is how Ns finds zero, one or two of them.
    if(signatureData1.L()>0){JNN.j(output,signatureData1.t(),signatureData1.L());}
    if(signatureData2.L()>0){JNN.j(output,signatureData2.t(),signatureData2.L()); } 
  }

  /// <summary>
  /// Mirrors lZ; a version 3 body without the byte 5 throws Jqo 105.
  /// </summary>
  protected internal override void Ns(){ 
    version=w(1);
    checkVersion(version); 
    if(version==3){ if(w(1)!=5){ 
        throw new Jqo(105,"Unexpected data."); 
      }
    }
    signatureType=w(1);
    if(version==3){ 
      creationTime=E();
      issuerKeyId.H();
      k(issuerKeyId); 
    }
    publicKeyAlgorithm=w(1);
    hashAlgorithm=w(1);
    if(version==4){ 
      hashedSubpackets.Clear();
      readSubpackets(hashedSubpackets);
      // Taken right after the hashed list is read, as the counterpart of output.L() in lZ.
      hashedLength=base.j();
      unhashedSubpackets.Clear();
      readSubpackets(unhashedSubpackets); 
    }
    hashLeft16.H();
    H(hashLeft16,2);
    signatureData1.H();
    // Each signature part is read only while base.t() holds, so missing parts stay empty.
    if(base.t()){X(signatureData1);}
    signatureData2.H();
    if(base.t()){X(signatureData2);} 
  }

  private void readSubpackets(Joi subpackets){ 
      base.a(2);
      int total=w(2);
      if(total>0){ 
        base.a(total);
        int end= I+total;
        while(I< end){
          byte first=R()[I++];
          int length=first&0xff; 
          if(length>=192 && length<=223){ 
            if(I>=end){ throw new Jqo(105,"Unexpected data."); }
            int high=(length-192)<<8 ; 
            byte second=R()[I++];
            // For example, bytes 197 and 16 give ((197-192)<<8)+16+192 = 1488.
            length=high+(second&0xff)+192; 
          }
          else if(length==255){ 
            if(end-I<4){ throw new Jqo(105,"Unexpected data."); }
            length=Jiu.n(R(),I,4);I+=4;
          }
          // The length includes the type byte, so it must be at least 1 and fit in what is left.
          if(length<1 || length>end-I){ throw new Jqo(105,"Unexpected data."); }
          byte type=R()[I++];
          // The low 7 bits give the type, and bit 7 is passed as the critical flag.
          JNN subpacket=createSubpacket(type&127 ,Jiu.Jx(type,7));
          length--;
          subpacket.i(JqY.S(R(),I,length),length);
          I+=length;
          subpackets.Add(subpacket); 
        } 
      } 
    }

  /// <summary>
  /// Inverse of readSubpackets. Each subpacket must report w() true, or Jqo 106 is thrown, and the
  /// encoded list is preceded by its 2-byte total.
  /// </summary>
  private static void writeSubpackets(JoP output,Joi subpackets){
    JoP encoded=new JoP();
    JoP body=new JoP();
    for(int index=0;subpackets!=null && index<subpackets.Count; index++){ 
      JNN subpacket=(JNN)subpackets[index];
      if(subpacket.w()==false){ throw new Jqo(106,Jiu.YP(106));  }
      body.V(subpacket.R(),subpacket.i());

      int length=body.L()+1;
      // 8383 is the largest two-byte length: (223-192)*256+255+192.
      if(length>8383){
        encoded.S((byte)(255));  
        Jiu.k(encoded,length,4);
      }else{
        if(length>=192){
          int rest=length-192;
          // For example, 1488 gives rest 1296 and the bytes 197 and 16, the pair readSubpackets
          // decodes back.
          encoded.S((byte)((rest>>8)+192));
          encoded.S((byte)(rest&255));
        }else{
          encoded.S((byte)(length&255));
        }
      }

      byte type=(byte)(subpacket.D()&255);
      // A critical subpacket sets bit 7 of the type byte.
      if(subpacket.L()==true){
        type|=128;
      }
      encoded.S(type);
      encoded.B(body.t(),body.L());
    } 
    JNN.E(output,encoded.L(),2);
    output.B(encoded.t(),encoded.L()); 
  }

  /// <summary>
  /// Maps a type to its class; any other type becomes a plain JNN carrying the type and the
  /// critical flag.
  /// </summary>
  private static JNN createSubpacket(int type,bool critical){ 
    JNN subpacket=null;
    switch(type){ 
    case 2:  
      subpacket=new JKi();  
      break;
    case 3:
      subpacket=new JKN();
      break;
    case 4:
      subpacket=new JKK();
      break;
    case 5:
      subpacket=new JKe();
      break;
    case 6:
      subpacket=new JKh();
      break;
    case 7:
      subpacket=new JKS();
      break;
    case 9:
      subpacket=new JKC();
      break;
    case 10:
      subpacket=new JKu();
      break;
    case 11:
      subpacket=new JKt();
      break;
    case 12:
      subpacket=new JKB();
      break;
    case 16:
      subpacket=new JKY();
      break;
    case 20:
      subpacket=new JKM();
      break;
    case 21:
      subpacket=new JKx();
      break;
    case 22:
      subpacket=new JKL();
      break;
    case 23:
      subpacket=new JKq();
      break;
    case 24:
      subpacket=new JKo();
      break;
    case 25:
      subpacket=new JKa();
      break;
    case 26:
      subpacket=new JKv();
      break;
    case 27:
      subpacket=new JKr();
      break;
    case 28:
      subpacket=new JKz();
      break;
    case 29:
      subpacket=new JKw();
      break;
    case 30:
      subpacket=new JhP();
      break;
    case 31:
      subpacket=new JKd();
      break;
    case 32:
      subpacket=new JKf();
      break;
    case 33:
      subpacket=new JKg();
      break;
    default : subpacket=new JNN();subpacket.t(type,critical);  break;
    }
    return subpacket;
  }
  /******************************************************************/

  public override string ToString(){
    base.ToString();
    b.j("\r\n\tVersion: ");b.L(X());
    b.j("\r\n\tSignature Type: ");b.L(w()); b.j(", "); b.j(Jiu.YI(w()));
    b.j("\r\n\tPublic-key Algorithm: "); b.j(Jiu.mQ(n()));
    b.j("\r\n\tHash Algorithm: "); b.j(Jiu.mr(C()));
    if(X()==4){
      JNN.V("Hashed Subpacket",j(),b); JNN.V("Unhashed Subpacket",M(),b); 
    }
    else if(X()==3){
      b.j("\r\n\tCreation Time: "); Jiu.q(fv(),"dd-MMM-yyyy HH:mm:ss",b);
      b.j("\r\n\tIssuer KeyId: "); Jiu.i(fe(),8,b);
    }
    b.j("\r\n\tLeft 16 bits Hash: ");  Jiu.i(S(),t(),b); 
    if(g()>0){ b.j("\r\n\tSigned Data1: "); Jiu.i(u(),g(),b); } 
    if(fI()>0){ b.j("\r\n\tSigned Data2: "); Jiu.i(L(),fI(),b);} 
    return b.F();
  }
}
}
