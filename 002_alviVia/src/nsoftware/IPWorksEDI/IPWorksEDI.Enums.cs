/*
 * Declares the numbered option sets for the EDIFACT, HL7, TRADACOMS, VDA and X12 reader, writer,
 * translator and validator types, and for the mail, FTP, SFTP, OFTP, MLLP, RNIF, firewall and
 * proxy settings. Each member's number is written beside it. A member without an initializer takes
 * the previous number plus one, so an explicit value moves every member after it. Many sets repeat
 * the same member list under different type names. They are still distinct types, so a value
 * passes from one to another only by a cast through its number, and that cast keeps the meaning
 * only because the lists line up position by position.
 */
using nsoftware.IPWorksEDI;
namespace nsoftware.IPWorksEDI {
/// <summary>
/// The same seven members, numbered 0 to 6, appear in every SchemaFormats set in this file. Because
/// schemaAutomatic is 0, an unassigned field of this type reads as schemaAutomatic.
/// </summary>
public enum EdifactreaderSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
/// <summary>
/// Header and footer members are mirrored around the segment and loop values 7 and 8, not placed at
/// a fixed offset: each header/footer pair sums to 15 (4 with 11, 5 with 10, 6 with 9). Code that
/// pairs a header with its footer cannot simply add a constant.
/// </summary>
public enum EdifactreaderXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// XML and JSON are 0 and 1 in every translator format set in this file. The family's own format
/// takes a separate number in each: EDIFACT 2, X12 3, TRADACOMS 4, VDA 5 and HL7 6.
/// </summary>
public enum EdifacttranslatorInputFormats {
  /*0*/eifXML, /*1*/eifJSON, /*2*/eifEDIFACT
}
/// <summary>
/// The output set matches the input set number for number. Casting an input value to this type
/// through its number therefore lands on the same format.
/// </summary>
public enum EdifacttranslatorOutputFormats {
  /*0*/eofXML, /*1*/eofJSON, /*2*/eofEDIFACT
}
public enum EdifacttranslatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
/// <summary>
/// Every Suffixes set numbers the same four members 0 to 3, and suffixNone is the default value.
/// </summary>
public enum EdifacttranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum EdifactvalidatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
/// <summary>
/// Every FileWriteModes set numbers the same three members 0 to 2. fwmCreate is 0, so it is what an
/// unassigned field holds.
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
/// fwSOCKS4A is pinned to 10, which leaves 4 to 9 unnamed. A cast such as (FirewallTypes)4 still
/// compiles and holds 4, but Enum.IsDefined reports false for it and ToString returns "4".
/// </summary>
public enum FirewallTypes {
  /*0*/fwNone, /*1*/fwTunnel, /*2*/fwSOCKS4, /*3*/fwSOCKS5, /*10*/fwSOCKS4A = 10
}
public enum FtpSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
/// <summary>
/// sslAutomatic is 0 and sslNone is 3, so the default value of this type is automatic, not none.
/// </summary>
public enum FtpSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum FtpTransferModes {
  /*0*/tmDefault, /*1*/tmASCII, /*2*/tmBinary
}
public enum GisbsenderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
/// <summary>
/// bdEntireDocument is 0 and therefore the default. bdNone sits last at 3.
/// </summary>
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
/// hifHL7 is pinned to 6, leaving 2 to 5 without a name in this set.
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
/// The same eight members, numbered 0 to 7, appear in the Htmlmailer, Imap, Pop and Smtp
/// AuthMechanisms sets. This keeps a cast through the number consistent across them.
/// </summary>
public enum HtmlmailerAuthMechanisms {
  /*0*/amUserPassword, /*1*/amCRAMMD5, /*2*/amNTLM, /*3*/amAPOP, /*4*/amSASLPlain, /*5*/amSASLDigestMD5, /*6*/amKerberos, /*7*/amXOAUTH2
}
/// <summary>
/// Numeric order runs miHigh 1, miNormal 2, miLow 3, so a larger number here is the lower
/// importance. miUnspecified at 0 sits outside that order.
/// </summary>
public enum HtmlmailerImportances {
  /*0*/miUnspecified, /*1*/miHigh, /*2*/miNormal, /*3*/miLow
}
/// <summary>
/// The numbers do not follow rank order: epNormal is 1, epUrgent 2 and epNonUrgent 3. Comparing
/// values with &lt; or &gt; does not sort them by urgency.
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
public enum HtmlmailerSensitivities {
  /*0*/esUnspecified, /*1*/esPersonal, /*2*/esPrivate, /*3*/esCompanyConfidential
}
public enum ImapAuthMechanisms {
  /*0*/amUserPassword, /*1*/amCRAMMD5, /*2*/amNTLM, /*3*/amAPOP, /*4*/amSASLPlain, /*5*/amSASLDigestMD5, /*6*/amKerberos, /*7*/amXOAUTH2
}
public enum ImapSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum ImapSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
/// <summary>
/// The first member is pinned to 1, so default(MllpclientVersions) is 0, which has no name. A field
/// left unassigned therefore holds an unnamed value rather than mvVersion1.
/// </summary>
public enum MllpclientVersions {
  /*1*/mvVersion1 = 1, /*2*/mvVersion2
}
/// <summary>
/// This set starts at 1 for the same reason, so 0 is unnamed here as well.
/// </summary>
public enum MllpserverVersions {
  /*1*/mvVersion1 = 1, /*2*/mvVersion2
}
public enum OftpclientEncryptionAlgorithms {
  /*0*/encra3DES, /*1*/encraAES
}
/// <summary>
/// Versions are numbered 0 to 3 in the order the names list them. TOFTPVersions repeats the same
/// list.
/// </summary>
public enum OftpclientVersions {
  /*0*/oftpVer12, /*1*/oftpVer13, /*2*/oftpVer14, /*3*/oftpVer20
}
/// <summary>
/// These formats are numbered the same as VirtualFileFormats further down, so a cast through the
/// number maps one onto the other.
/// </summary>
public enum OftpclientVirtualFileFormats {
  /*0*/ffUnstructured, /*1*/ffText, /*2*/ffFixed, /*3*/ffVariable
}
public enum OftpclientVirtualFileSecurityLevels {
  /*0*/slNone, /*1*/slEncrypted, /*2*/slSigned, /*3*/slEncryptedAndSigned
}
/// <summary>
/// The numbers match OftpclientEncryptionAlgorithms, but the member names carry a different prefix.
/// A cast between the two sets maps by number alone.
/// </summary>
public enum OftpserverEncryptionAlgorithms {
  /*0*/conencra3DES, /*1*/conencraAES
}
public enum PopAuthMechanisms {
  /*0*/amUserPassword, /*1*/amCRAMMD5, /*2*/amNTLM, /*3*/amAPOP, /*4*/amSASLPlain, /*5*/amSASLDigestMD5, /*6*/amKerberos, /*7*/amXOAUTH2
}
public enum PopSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum PopSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
/// <summary>
/// authNone is 3, between authProprietary and authNtlm. The default value 0 is therefore authBasic,
/// not "none".
/// </summary>
public enum ProxyAuthSchemes {
  /*0*/authBasic, /*1*/authDigest, /*2*/authProprietary, /*3*/authNone, /*4*/authNtlm, /*5*/authNegotiate
}
/// <summary>
/// psAutomatic is 0 and therefore the default.
/// </summary>
public enum ProxySSLTypes {
  /*0*/psAutomatic, /*1*/psAlways, /*2*/psNever, /*3*/psTunnel
}
/// <summary>
/// etNoEncryption is 0, so an unassigned value means no encryption. The sender set at 160 repeats
/// this numbering.
/// </summary>
public enum RnifreceiverEncryptionTypes {
  /*0*/etNoEncryption, /*1*/etEncryptServiceContent, /*2*/etEncryptPayloadContainer
}
public enum RnifreceiverGlobalUsageCodes {
  /*0*/gucTest, /*1*/gucProduction
}
/// <summary>
/// Each number is one less than the digit in its member name: v1 is 0 and v2 is 1.
/// </summary>
public enum RnifreceiverRNIFVersions {
  /*0*/v1, /*1*/v2
}
public enum RnifreceiverResponseTypes {
  /*0*/rtSync, /*1*/rtAsync
}
public enum RnifsenderEncryptionTypes {
  /*0*/etNoEncryption, /*1*/etEncryptServiceContent, /*2*/etEncryptPayloadContainer
}
public enum RnifsenderGlobalUsageCodes {
  /*0*/gucTest, /*1*/gucProduction
}
public enum RnifsenderRNIFVersions {
  /*0*/v1, /*1*/v2
}
public enum RnifsenderResponseTypes {
  /*0*/rtSync, /*1*/rtAsync
}
public enum RnifsenderSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
/// <summary>
/// Numbering starts at 1, so 0 is not a named file type. A zeroed or default value matches none of
/// these members, not even sftUnknown, which is 5.
/// </summary>
public enum SFTPFileTypes {
  /*1*/sftRegular = 1, /*2*/sftDirectory, /*3*/sftSymLink, /*4*/sftSpecial, /*5*/sftUnknown, /*6*/sftSocket, /*7*/sftCharDevice, /*8*/sftBlockDevice, /*9*/sftFIFO
}
/// <summary>
/// amNone is 0 and the default. amGSSAPIKeyex comes last at 7, after amCustom.
/// </summary>
public enum SftpSSHAuthModes {
  /*0*/amNone, /*1*/amMultiFactor, /*2*/amPassword, /*3*/amPublicKey, /*4*/amKeyboardInteractive, /*5*/amGSSAPIWithMic, /*6*/amCustom, /*7*/amGSSAPIKeyex
}
public enum SmtpAuthMechanisms {
  /*0*/amUserPassword, /*1*/amCRAMMD5, /*2*/amNTLM, /*3*/amAPOP, /*4*/amSASLPlain, /*5*/amSASLDigestMD5, /*6*/amKerberos, /*7*/amXOAUTH2
}
public enum SmtpImportances {
  /*0*/miUnspecified, /*1*/miHigh, /*2*/miNormal, /*3*/miLow
}
public enum SmtpPriorities {
  /*0*/epUnspecified, /*1*/epNormal, /*2*/epUrgent, /*3*/epNonUrgent
}
public enum SmtpSSLProviders {
  /*0*/sslpAutomatic, /*1*/sslpPlatform, /*2*/sslpInternal
}
public enum SmtpSSLStartModes {
  /*0*/sslAutomatic, /*1*/sslImplicit, /*2*/sslExplicit, /*3*/sslNone
}
public enum SmtpSensitivities {
  /*0*/esUnspecified, /*1*/esPersonal, /*2*/esPrivate, /*3*/esCompanyConfidential
}
/// <summary>
/// This list is identical to OftpclientVersions, value for value.
/// </summary>
public enum TOFTPVersions {
  /*0*/oftpVer12, /*1*/oftpVer13, /*2*/oftpVer14, /*3*/oftpVer20
}
public enum TradacomsreaderBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
public enum TradacomsreaderSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum TradacomsreaderXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// tifTRADACOMS is pinned to 4, leaving 2 and 3 unnamed in this set.
/// </summary>
public enum TradacomstranslatorInputFormats {
  /*0*/tifXML, /*1*/tifJSON, /*4*/tifTRADACOMS = 4
}
public enum TradacomstranslatorOutputFormats {
  /*0*/tofXML, /*1*/tofJSON, /*4*/tofTRADACOMS = 4
}
public enum TradacomstranslatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum TradacomstranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum TradacomsvalidatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum TradacomswriterFileWriteModes {
  /*0*/fwmCreate, /*1*/fwmOverwrite, /*2*/fwmAppend
}
public enum TradacomswriterSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum TradacomswriterSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum VdareaderBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
public enum VdareaderSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum VdareaderXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// vifVDA is pinned to 5, leaving 2 to 4 unnamed in this set.
/// </summary>
public enum VdatranslatorInputFormats {
  /*0*/vifXML, /*1*/vifJSON, /*5*/vifVDA = 5
}
public enum VdatranslatorOutputFormats {
  /*0*/vofXML, /*1*/vofJSON, /*5*/vofVDA = 5
}
public enum VdatranslatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum VdatranslatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum VdavalidatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum VdawriterFileWriteModes {
  /*0*/fwmCreate, /*1*/fwmOverwrite, /*2*/fwmAppend
}
public enum VdawriterSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum VdawriterSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum VirtualFileFormats {
  /*0*/ffUnstructured, /*1*/ffText, /*2*/ffFixed, /*3*/ffVariable
}
/// <summary>
/// These levels are numbered the same as OftpclientVirtualFileSecurityLevels. slEncryptedAndSigned
/// is 3, which also equals slEncrypted (1) OR slSigned (2) bitwise. Without a [Flags] attribute,
/// though, ToString and the Flags-based helpers do not treat it that way.
/// </summary>
public enum VirtualFileSecurityLevels {
  /*0*/slNone, /*1*/slEncrypted, /*2*/slSigned, /*3*/slEncryptedAndSigned
}
public enum X12readerBuildDOMs {
  /*0*/bdEntireDocument, /*1*/bdInterchange, /*2*/bdTransaction, /*3*/bdNone
}
public enum X12readerSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum X12readerXSegmentTypes {
  /*0*/stNone, /*1*/stInterchange, /*2*/stFunctionalGroup, /*3*/stTransaction, /*4*/stInterchangeHeader, /*5*/stFunctionalGroupHeader, /*6*/stTransactionHeader, /*7*/stTransactionSegment, /*8*/stTransactionLoop, /*9*/stTransactionFooter, /*10*/stFunctionalGroupFooter, /*11*/stInterchangeFooter
}
/// <summary>
/// xifX12 is pinned to 3, leaving 2 unnamed in this set.
/// </summary>
public enum X12translatorInputFormats {
  /*0*/xifXML, /*1*/xifJSON, /*3*/xifX12 = 3
}
/// <summary>
/// xofX12 is also 3, so input and output values still match by number.
/// </summary>
public enum X12translatorOutputFormats {
  /*0*/xofXML, /*1*/xofJSON, /*3*/xofX12 = 3
}
public enum X12translatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum X12translatorSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
public enum X12validatorSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum X12writerFileWriteModes {
  /*0*/fwmCreate, /*1*/fwmOverwrite, /*2*/fwmAppend
}
public enum X12writerSchemaFormats {
  /*0*/schemaAutomatic, /*1*/schemaBinary, /*2*/schemaBizTalk, /*3*/schemaSEF, /*4*/schemaBOTS, /*5*/schemaAltova, /*6*/schemaJSON
}
public enum X12writerSuffixes {
  /*0*/suffixNone, /*1*/suffixCR, /*2*/suffixLF, /*3*/suffixCRLF
}
}
