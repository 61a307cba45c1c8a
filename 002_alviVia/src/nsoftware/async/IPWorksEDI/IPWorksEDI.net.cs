/*
 * Declares named integer option sets, one enum per component setting, such as authentication
 * mechanism, TLS start mode, schema format, line suffix or file write mode. Several sets repeat
 * the same member names and values under different type names. Each is still its own type, so a
 * value moves from one to another only through an explicit cast via its integer. Most members take
 * implicit values counting up from zero in declaration order, while a few sets pin values with
 * initializers and leave gaps.
 */
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Members run 0 to 7 in order, from amUserPassword to amXOAUTH2. The POP and SMTP sets repeat
  /// this layout, so reordering one set but not the others makes equal names carry different
  /// numbers.
  /// </summary>
  public enum ImapAuthMechanisms {
    amUserPassword,
    amCRAMMD5,
    amNTLM,
    amAPOP,
    amSASLPlain,
    amSASLDigestMD5,
    amKerberos,
    amXOAUTH2,
  }

  /// <summary>
  /// sslpAutomatic is 0, so it is also default(ImapSSLProviders) and the value of an unset field of
  /// this type.
  /// </summary>
  public enum ImapSSLProviders {
    sslpAutomatic,
    sslpPlatform,
    sslpInternal,
  }

  /// <summary>
  /// sslAutomatic is 0 and sslNone is 3. Any integer outside 0 to 3 still casts to this type
  /// without error, so a switch over it needs a fallback case.
  /// </summary>
  public enum ImapSSLStartModes {
    sslAutomatic,
    sslImplicit,
    sslExplicit,
    sslNone,
  }

  /// <summary>
  /// Numbering starts at 1, so mvVersion2 is 2 and default(MllpclientVersions), which is 0, names
  /// no member.
  /// </summary>
  public enum MllpclientVersions {
    mvVersion1 = 1,
    mvVersion2,
  }

  /// <summary>
  /// Matches the client set value for value, 1 and 2, so a cast through int moves a value between
  /// the two types.
  /// </summary>
  public enum MllpserverVersions {
    mvVersion1 = 1,
    mvVersion2,
  }

  public enum OftpclientEncryptionAlgorithms {
    encra3DES,
    encraAES,
  }

  /// <summary>
  /// Values 0 to 3 follow declaration order, not the digits in each name, so oftpVer20 is 3.
  /// </summary>
  public enum OftpclientVersions {
    oftpVer12,
    oftpVer13,
    oftpVer14,
    oftpVer20,
  }

  public enum OftpclientVirtualFileFormats {
    ffUnstructured,
    ffText,
    ffFixed,
    ffVariable,
  }

  /// <summary>
  /// slEncryptedAndSigned is 3, which equals slEncrypted (1) plus slSigned (2). The type carries no
  /// [Flags] attribute.
  /// </summary>
  public enum OftpclientVirtualFileSecurityLevels {
    slNone,
    slEncrypted,
    slSigned,
    slEncryptedAndSigned,
  }

  public enum OftpserverEncryptionAlgorithms {
    conencra3DES,
    conencraAES,
  }

  public enum PopAuthMechanisms {
    amUserPassword,
    amCRAMMD5,
    amNTLM,
    amAPOP,
    amSASLPlain,
    amSASLDigestMD5,
    amKerberos,
    amXOAUTH2,
  }

  public enum PopSSLProviders {
    sslpAutomatic,
    sslpPlatform,
    sslpInternal,
  }

  public enum PopSSLStartModes {
    sslAutomatic,
    sslImplicit,
    sslExplicit,
    sslNone,
  }

  /// <summary>
  /// authNone sits at 3, between authProprietary and authNtlm, so default(ProxyAuthSchemes) is
  /// authBasic rather than authNone.
  /// </summary>
  public enum ProxyAuthSchemes {
    authBasic,
    authDigest,
    authProprietary,
    authNone,
    authNtlm,
    authNegotiate,
  }

  public enum ProxySSLTypes {
    psAutomatic,
    psAlways,
    psNever,
    psTunnel,
  }

  public enum RnifreceiverEncryptionTypes {
    etNoEncryption,
    etEncryptServiceContent,
    etEncryptPayloadContainer,
  }

  public enum RnifreceiverGlobalUsageCodes {
    gucTest,
    gucProduction,
  }

  /// <summary>
  /// v1 is 0 and v2 is 1, so each integer value is one less than the digit in its name.
  /// </summary>
  public enum RnifreceiverRNIFVersions {
    v1,
    v2,
  }

  public enum RnifreceiverResponseTypes {
    rtSync,
    rtAsync,
  }

  public enum RnifsenderEncryptionTypes {
    etNoEncryption,
    etEncryptServiceContent,
    etEncryptPayloadContainer,
  }

  public enum RnifsenderGlobalUsageCodes {
    gucTest,
    gucProduction,
  }

  public enum RnifsenderRNIFVersions {
    v1,
    v2,
  }

  public enum RnifsenderResponseTypes {
    rtSync,
    rtAsync,
  }

  public enum RnifsenderSSLProviders {
    sslpAutomatic,
    sslpPlatform,
    sslpInternal,
  }

  /// <summary>
  /// Numbering starts at 1 with sftRegular and ends at 9 with sftFIFO. Because 0 names no member,
  /// an unset field of this type matches none of the cases.
  /// </summary>
  public enum SFTPFileTypes {
    sftRegular = 1,
    sftDirectory,
    sftSymLink,
    sftSpecial,
    sftUnknown,
    sftSocket,
    sftCharDevice,
    sftBlockDevice,
    sftFIFO,
  }

  /// <summary>
  /// amNone is 0 and amGSSAPIKeyex is 7. Inserting a member anywhere before the end shifts
  /// amGSSAPIKeyex and every member after the insertion point.
  /// </summary>
  public enum SftpSSHAuthModes {
    amNone,
    amMultiFactor,
    amPassword,
    amPublicKey,
    amKeyboardInteractive,
    amGSSAPIWithMic,
    amCustom,
    amGSSAPIKeyex,
  }

  public enum SmtpAuthMechanisms {
    amUserPassword,
    amCRAMMD5,
    amNTLM,
    amAPOP,
    amSASLPlain,
    amSASLDigestMD5,
    amKerberos,
    amXOAUTH2,
  }

  /// <summary>
  /// miUnspecified is 0, so an unset value of this type is the unspecified case. miHigh is 1 and
  /// miLow is 3.
  /// </summary>
  public enum SmtpImportances {
    miUnspecified,
    miHigh,
    miNormal,
    miLow,
  }

  public enum SmtpPriorities {
    epUnspecified,
    epNormal,
    epUrgent,
    epNonUrgent,
  }

  public enum SmtpSSLProviders {
    sslpAutomatic,
    sslpPlatform,
    sslpInternal,
  }

  public enum SmtpSSLStartModes {
    sslAutomatic,
    sslImplicit,
    sslExplicit,
    sslNone,
  }

  public enum SmtpSensitivities {
    esUnspecified,
    esPersonal,
    esPrivate,
    esCompanyConfidential,
  }

  /// <summary>
  /// Same four members and values as OftpclientVersions, 0 to 3, but declared as a separate type.
  /// </summary>
  public enum TOFTPVersions {
    oftpVer12,
    oftpVer13,
    oftpVer14,
    oftpVer20,
  }

  /// <summary>
  /// bdNone is last, at 3, so the default value 0 is bdEntireDocument.
  /// </summary>
  public enum TradacomsreaderBuildDOMs {
    bdEntireDocument,
    bdInterchange,
    bdTransaction,
    bdNone,
  }

  /// <summary>
  /// schemaAutomatic is 0 and schemaJSON is 6. Every SchemaFormats set in this namespace lists
  /// these seven names in this order.
  /// </summary>
  public enum TradacomsreaderSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  /// <summary>
  /// stInterchange, stFunctionalGroup and stTransaction are 1 to 3 and the headers are 4 to 6.
  /// stTransactionSegment is 7, stTransactionLoop is 8, and the footers are 9 to 11, with the
  /// transaction footer first.
  /// </summary>
  public enum TradacomsreaderXSegmentTypes {
    stNone,
    stInterchange,
    stFunctionalGroup,
    stTransaction,
    stInterchangeHeader,
    stFunctionalGroupHeader,
    stTransactionHeader,
    stTransactionSegment,
    stTransactionLoop,
    stTransactionFooter,
    stFunctionalGroupFooter,
    stInterchangeFooter,
  }

  /// <summary>
  /// tifXML is 0 and tifJSON is 1, then the initializer sets tifTRADACOMS to 4. That leaves 2 and 3
  /// unnamed, so casting either one gives a value that matches no member.
  /// </summary>
  public enum TradacomstranslatorInputFormats {
    tifXML,
    tifJSON,
    tifTRADACOMS = 4,
  }

  /// <summary>
  /// Uses the same 0, 1 and 4 as the input set, so a value can pass between the two through int.
  /// </summary>
  public enum TradacomstranslatorOutputFormats {
    tofXML,
    tofJSON,
    tofTRADACOMS = 4,
  }

  public enum TradacomstranslatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum TradacomstranslatorSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

  public enum TradacomsvalidatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum TradacomswriterFileWriteModes {
    fwmCreate,
    fwmOverwrite,
    fwmAppend,
  }

  public enum TradacomswriterSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum TradacomswriterSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

  public enum VdareaderBuildDOMs {
    bdEntireDocument,
    bdInterchange,
    bdTransaction,
    bdNone,
  }

  public enum VdareaderSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum VdareaderXSegmentTypes {
    stNone,
    stInterchange,
    stFunctionalGroup,
    stTransaction,
    stInterchangeHeader,
    stFunctionalGroupHeader,
    stTransactionHeader,
    stTransactionSegment,
    stTransactionLoop,
    stTransactionFooter,
    stFunctionalGroupFooter,
    stInterchangeFooter,
  }

  /// <summary>
  /// vifVDA is pinned at 5, so 2 to 4 name no member. The Tradacoms sets use 4 and the X12 sets use
  /// 3 at the same position.
  /// </summary>
  public enum VdatranslatorInputFormats {
    vifXML,
    vifJSON,
    vifVDA = 5,
  }

  public enum VdatranslatorOutputFormats {
    vofXML,
    vofJSON,
    vofVDA = 5,
  }

  public enum VdatranslatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum VdatranslatorSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

  public enum VdavalidatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum VdawriterFileWriteModes {
    fwmCreate,
    fwmOverwrite,
    fwmAppend,
  }

  public enum VdawriterSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum VdawriterSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

  /// <summary>
  /// Same members and values as OftpclientVirtualFileFormats, 0 to 3, but declared as a separate
  /// type.
  /// </summary>
  public enum VirtualFileFormats {
    ffUnstructured,
    ffText,
    ffFixed,
    ffVariable,
  }

  public enum VirtualFileSecurityLevels {
    slNone,
    slEncrypted,
    slSigned,
    slEncryptedAndSigned,
  }

  public enum X12readerBuildDOMs {
    bdEntireDocument,
    bdInterchange,
    bdTransaction,
    bdNone,
  }

  public enum X12readerSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum X12readerXSegmentTypes {
    stNone,
    stInterchange,
    stFunctionalGroup,
    stTransaction,
    stInterchangeHeader,
    stFunctionalGroupHeader,
    stTransactionHeader,
    stTransactionSegment,
    stTransactionLoop,
    stTransactionFooter,
    stFunctionalGroupFooter,
    stInterchangeFooter,
  }

  /// <summary>
  /// xifX12 = 3 comes right after xifJSON at 1, leaving only 2 unnamed.
  /// </summary>
  public enum X12translatorInputFormats {
    xifXML,
    xifJSON,
    xifX12 = 3,
  }

  public enum X12translatorOutputFormats {
    xofXML,
    xofJSON,
    xofX12 = 3,
  }

  public enum X12translatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum X12translatorSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

  public enum X12validatorSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  /// <summary>
  /// fwmCreate is 0, so it is the value of an unset field of this type.
  /// </summary>
  public enum X12writerFileWriteModes {
    fwmCreate,
    fwmOverwrite,
    fwmAppend,
  }

  public enum X12writerSchemaFormats {
    schemaAutomatic,
    schemaBinary,
    schemaBizTalk,
    schemaSEF,
    schemaBOTS,
    schemaAltova,
    schemaJSON,
  }

  public enum X12writerSuffixes {
    suffixNone,
    suffixCR,
    suffixLF,
    suffixCRLF,
  }

}
