/*
 * Declares numbered option sets under the async namespace, covering AS1 to AS4 transfer,
 * certificate store kinds, EB severity and the cargo translator. After these come sets whose names
 * and numbers repeat those in the synchronous namespace. Types with the same name in the two
 * namespaces are still different types, so a value crosses between them only by a cast through its
 * number. That cast keeps its meaning for every repeated set shown here, because the member lists
 * match position for position.
 */
using nsoftware.async.IPWorksEDI;
namespace nsoftware.async.IPWorksEDI {
/// <summary>
/// Each As1, As2 and As3 CompressionFormats set has cfNone at 0, the default, and cfZLIB at 1.
/// </summary>
public enum As1receiverCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As1receiverSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum As1receiverSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum As1senderCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As1senderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum As1senderSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum As2receiverCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As2senderCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As2senderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum As3receiverCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As3receiverSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum As3receiverSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum As3senderCompressionFormats {
  /*0*/cfNone, /*1*/cfZLIB
}
public enum As3senderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum As3senderSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
/// <summary>
/// The numbers match the As1 to As3 compression sets, but the names do not. A cast between them
/// turns cfZLIB into ebcfGZIP by number alone.
/// </summary>
public enum As4clientCompressionFormats {
  /*0*/ebcfNone, /*1*/ebcfGZIP
}
/// <summary>
/// The client and server Profiles sets list the same four members, 0 to 3, so ebpfStandard is the
/// default for both.
/// </summary>
public enum As4clientProfiles {
  /*0*/ebpfStandard, /*1*/ebpfENTSOG, /*2*/ebpfEDelivery, /*3*/ebpfBDEW
}
/// <summary>
/// rrmSync is 0 and the default, and rrmNone sits last at 2. The server set repeats this numbering.
/// </summary>
public enum As4clientReceiptReplyModes {
  /*0*/rrmSync, /*1*/rrmAsync, /*2*/rrmNone
}
public enum As4clientSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
/// <summary>
/// tptDigest is 0, so an unassigned field holds tptDigest, not tptText.
/// </summary>
public enum As4clientTokenPasswordTypes {
  /*0*/tptDigest, /*1*/tptText
}
public enum As4serverProfiles {
  /*0*/ebpfStandard, /*1*/ebpfENTSOG, /*2*/ebpfEDelivery, /*3*/ebpfBDEW
}
public enum As4serverReceiptReplyModes {
  /*0*/rrmSync, /*1*/rrmAsync, /*2*/rrmNone
}
/// <summary>
/// eifCargo takes 2, the same number as eifEDIFACT, and the member names reuse the eif and eof
/// prefixes. A bare 2 therefore identifies a format only together with its enum type.
/// </summary>
public enum CargotranslatorInputFormats {
  /*0*/eifXML, /*1*/eifJSON, /*2*/eifCargo
}
public enum CargotranslatorOutputFormats {
  /*0*/eofXML, /*1*/eofJSON, /*2*/eofCargo
}
public enum CargotranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
/// <summary>
/// Members run without gaps from 0 to 23, and cstAuto is pinned to 99, leaving 24 to 98 unnamed.
/// File and blob kinds do not follow one pattern: PFXFile is 2 and PFXBlob 3, but SSHPublicKeyBlob
/// is 10 and SSHPublicKeyFile 13. Code cannot reach one from the other by parity or a fixed offset.
/// cstUser at 0 is the default.
/// </summary>
public enum CertStoreTypes {
  /*0*/cstUser, /*1*/cstMachine, /*2*/cstPFXFile, /*3*/cstPFXBlob, /*4*/cstJKSFile, /*5*/cstJKSBlob, /*6*/cstPEMKeyFile, /*7*/cstPEMKeyBlob, /*8*/cstPublicKeyFile, /*9*/cstPublicKeyBlob, /*10*/cstSSHPublicKeyBlob, /*11*/cstP7BFile, /*12*/cstP7BBlob, /*13*/cstSSHPublicKeyFile, /*14*/cstPPKFile, /*15*/cstPPKBlob, /*16*/cstXMLFile, /*17*/cstXMLBlob, /*18*/cstJWKFile, /*19*/cstJWKBlob, /*20*/cstSecurityKey, /*21*/cstBCFKSFile, /*22*/cstBCFKSBlob, /*23*/cstPKCS11, /*99*/cstAuto = 99
}
/// <summary>
/// ebstWarning is 0 and therefore the default.
/// </summary>
public enum EBSeverityTypes {
  /*0*/ebstWarning, /*1*/ebstFailure
}
public enum EdifactreaderBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
public enum EdifactreaderSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
/// <summary>
/// These twelve members, 0 to 11, match the synchronous XSegmentTypes sets value for value. As
/// there, header and footer numbers pair up by summing to 15.
/// </summary>
public enum EdifactreaderXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// EDIFACT keeps 2 here as in the synchronous set, which makes it the same number as eifCargo
/// above.
/// </summary>
public enum EdifacttranslatorInputFormats {
  /*0*/eifXML, /*1*/eifJSON, /*2*/eifEDIFACT
}
public enum EdifacttranslatorOutputFormats {
  /*0*/eofXML, /*1*/eofJSON, /*2*/eofEDIFACT
}
public enum EdifacttranslatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum EdifacttranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum EdifactvalidatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
/// <summary>
/// fwmCreate at 0 is the default, as in the synchronous sets.
/// </summary>
public enum EdifactwriterFileWriteModes {
  /*0*/fwmCreate, /*1*/fwmOverwrite, /*2*/fwmAppend
}
public enum EdifactwriterSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum EdifactwriterSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum EmailRecipientTypes {
  /*0*/rtTo, /*1*/rtCc, /*2*/rtBCc
}
/// <summary>
/// As in the synchronous set, 4 to 9 are unnamed because fwSOCKS4A is pinned to 10.
/// </summary>
public enum FirewallTypes {
  /*0*/fwNone, /*1*/fwTunnel, /*2*/fwSOCKS4, /*3*/fwSOCKS5, /*10*/fwSOCKS4A = 10
}
public enum FtpSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum FtpSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum FtpTransferModes {
  /*0*/tmDefault, /*1*/tmASCII, /*2*/tmBinary
}
public enum GisbsenderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum Hl7readerBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
public enum Hl7readerSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum Hl7readerXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// hifHL7 is again pinned to 6, matching the synchronous set.
/// </summary>
public enum Hl7translatorInputFormats {
  /*0*/hifXML, /*1*/hifJSON, /*6*/hifHL7 = 6
}
public enum Hl7translatorOutputFormats {
  /*0*/hofXML, /*1*/hofJSON, /*6*/hofHL7 = 6
}
public enum Hl7translatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum Hl7translatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum Hl7validatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum Hl7writerFileWriteModes {
  /*0*/fwmCreate, /*1*/fwmOverwrite, /*2*/fwmAppend
}
public enum Hl7writerSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum Hl7writerSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
/// <summary>
/// These eight members match the synchronous AuthMechanisms sets value for value.
/// </summary>
public enum HtmlmailerAuthMechanisms {
  /*0*/amUserPassword, /*1*/amCRAMMD5, /*2*/amNTLM, /*3*/amAPOP, /*4*/amSASLPlain, /*5*/amSASLDigestMD5, /*6*/amKerberos, /*7*/amXOAUTH2
}
public enum HtmlmailerImportances {
  /*0*/miUnspecified, /*1*/miHigh, /*2*/miNormal, /*3*/miLow
}
/// <summary>
/// Here too the numbers are not in urgency order: epUrgent is 2 and epNonUrgent is 3.
/// </summary>
public enum HtmlmailerPriorities {
  /*0*/epUnspecified, /*1*/epNormal, /*2*/epUrgent, /*3*/epNonUrgent
}
public enum HtmlmailerSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum HtmlmailerSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
/// <summary>
/// esUnspecified is 0 and the default. The other three follow as 1 to 3.
/// </summary>
public enum HtmlmailerSensitivities {
  /*0*/esUnspecified, /*1*/esPersonal, /*2*/esPrivate, /*3*/esCompanyConfidential
}
}
