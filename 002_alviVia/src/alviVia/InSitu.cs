/*
 * Reads an in-situ test request XML into plain data objects, applies the result to an
 * AsyncAs2SenderEngine and invokes it, and wraps a web request and response from either an ASP.NET
 * Core HttpContext or a System.Web HttpContext. eL keeps the participant id and working
 * directories. Je walks the Description, Transmission and Instructions sections into an ex whose
 * eg and et members carry this participant's send and receive instructions. JB stores that result
 * and Jw copies it onto the engine, so JB must succeed before Jw is called. WebContext and
 * LegacyWebContext find host types by name and read them through reflection to build
 * RequestAdapter and ResponseAdapter objects, and SyncOverAsyncStream blocks on async stream
 * methods when synchronous I/O is not allowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Specialized;
using alviVia;



namespace alviVia{
/// <summary>
/// Integer codes used by the instruction classes. ParseInstruction maps the Requirement values
/// Always, WhenFailed and Optional to RequirementAlways, B and RequirementOptional, and
/// ParseUploadInstruction maps the Format values Transport and Payload to o and FormatPayload.
/// RequirementAlways and o are both 1, and B and FormatPayload are both 2, so a code only has
/// meaning in the field it was written to.
/// </summary>
internal class eM {
  public static int RequirementAlways = 1;
  public static int B = 2;
  public static int RequirementOptional = 3;
  public static int o = 1;
  public static int FormatPayload = 2;
}

internal class ew : eM {
  public int I;
  public string W;
}

/// <summary>
/// Upload instruction. v is o for Transport, FormatPayload for Payload and 0 for anything else. c
/// is the MultipartIndex read from the AppliesTo child, and it stays 0 when that value is missing
/// or not numeric.
/// </summary>
internal sealed class ed : ew {
  public int v;
  public int c;
}

/// <summary>
/// Instructions from one Send node. P is the Report instruction, j collects every Payload-format
/// upload, and e keeps the last Transport-format upload.
/// </summary>
internal sealed class eg {
  public ew P = null;
  public ArrayList j = new ArrayList();
  public ed e = null;
}

internal sealed class et : ew {
  public ew P = null;
  public ArrayList s = new ArrayList();

  public new ed I = null;
  public ew J = null;
  public ew e = null;
  public ew B = null;
  public ArrayList c = new ArrayList();
}

/// <summary>
/// One test case built by Je. Y and H are parallel lists: the content type of the file at Y[i] is
/// at H[i], and index 0 is the main payload that Jw sends.
/// </summary>
internal sealed class ex {
  public ArrayList Y = new ArrayList();
  public ArrayList H = new ArrayList();

  public byte[] Data = null;
  public string Filename;

  /// <summary>
  /// ParticipantID attributes of the Transmission Originator and Recipient nodes. Je compares them
  /// with eL.ParticipantId to set IsOriginator and IsRecipient.
  /// </summary>
  public string Originator;
  public string Recipient;
  /// <summary>
  /// From and To header values. They are read from AS2-From/AS2-To when D is AS2 and from
  /// AS-From/AS-To when D is AS1.
  /// </summary>
  public string G;
  public string U;
  public string Url;
  /// <summary>
  /// The SMTP To attribute, read whatever the protocol.
  /// </summary>
  public string y;
  /// <summary>
  /// Protocol from the Reason node. An ex returned by Je only holds "AS2" or "AS1", because any
  /// other value throws.
  /// </summary>
  public string D;
  /// <summary>
  /// TLS, Compression, Signed and Encrypted flags, each parsed with ParseBool. A missing attribute
  /// therefore reads as false.
  /// </summary>
  public bool UseTls = false;
  public bool c = false;
  public bool h = false;
  public bool n = false;
  /// <summary>
  /// Only "3DES" is accepted, and only when n is true; otherwise this stays null.
  /// </summary>
  public string SymmetricAlgorithm;
  /// <summary>
  /// Only "SHA-1" is accepted, and only when h is true.
  /// </summary>
  public string HashAlgorithm;
  /// <summary>
  /// Encryption certificate file name. Jw resolves it against directory J.
  /// </summary>
  public string box;
  public string j;
  /// <summary>
  /// MDN signing certificate file name. It is read only when i is true and is resolved against J in
  /// Jw.
  /// </summary>
  public string p;
  /// <summary>
  /// b is true when the MDN block in Je ran without throwing, i is the MDN Signed flag, and E is
  /// the Sync flag. boy is set only for asynchronous MDNs and is true when the receipt delivery
  /// option contains HTTPS.
  /// </summary>
  public bool b = false;
  public bool i = false;
  public bool E = false;
  public bool boy = false;
  public bool IsOriginator = false;
  public bool IsRecipient = false;

  /// <summary>
  /// Send instructions: boz comes from a Payload Send node when this participant is the originator,
  /// and bpa comes from an MDN Send node when it is the recipient.
  /// </summary>
  public eg boz = null;
  public eg bpa = null;

  /// <summary>
  /// Receive instructions: bpb comes from a Payload Receive node when this participant is the
  /// recipient, and d comes from an MDN Receive node when it is the originator.
  /// </summary>
  public et bpb = null;
  public et d = null;

  /// <summary>
  /// EvaluateTest instruction. It stays null when no such node is addressed to this participant.
  /// </summary>
  public ew P = null;
}


}
namespace alviVia{
/// <summary>
/// Holds this participant's identity and directories, parses test requests and runs them. Every
/// setter that takes a path appends a missing trailing backslash, so later code can build file
/// paths by plain concatenation such as J + fileName.
/// </summary>
internal sealed class eL : eM {
  public string ParticipantId = "";
  public string ConfigDirectory = "";
  public string J = "";
  public string O = "";
  public string DataDirectory = "";
  public string ProcessedDirectory = "";
  public string x = "";
  public string y = "";
  public string H = "";
  public string bpe = "";
  public string bpg = "";
  public string bpf = "";
  /// <summary>
  /// Shared XML helper. GetAttrValue calls Bi itself, which is why every loop below calls Bi again
  /// on the child path before reading yG or yK.
  /// </summary>
  private oB xml = new oB(null, new object());
  /// <summary>
  /// Running debug log. Steps append lines ending in CRLF, and JB and Jw put the whole log into
  /// their error text.
  /// </summary>
  public string bpj = "";
  /// <summary>
  /// Set by JB. Jw, t, S and M read it, and it is null until the first successful JB.
  /// </summary>
  private ex testCase = null;

  /// <summary>
  /// Node addresses under the InSituTestRequest root. Children are addressed by 1-based position as
  /// path/[n].
  /// </summary>
  private static string DescriptionPath = "/InSituTestRequest/Description";
  private static string TransmissionPath = "/InSituTestRequest/Transmission";
  private static string InstructionsPath = "/InSituTestRequest/Instructions";

  public void P(string value) {
    this.ParticipantId = value;
  }

  public void B(string path) {
    // Example: C:\in becomes C:\in\, while C:\in\ stays as it is. The ordinal comparison checks
    // the literal backslash character.
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.ConfigDirectory = path;
  }

  /// <summary>
  /// J is the directory holding test request files. JB reads from it, JM moves files out of it, and
  /// Jw resolves certificate names against it.
  /// </summary>
  public void M(string path) {
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.J = path;
  }

  public string E() {
    return this.J;
  }

  /// <summary>
  /// O is the payload directory. Je lists it, and Jw prefixes the payload and attachment file names
  /// with it.
  /// </summary>
  public void w(string path) {
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.O = path;
  }

  public string GetPayloadDirectory() {
    return this.O;
  }

  public void g(string path) {
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.DataDirectory = path;
  }

  public string j() {
    return this.DataDirectory;
  }

  /// <summary>
  /// ProcessedDirectory is where JM copies each handled test request.
  /// </summary>
  public void t(string path) {
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.ProcessedDirectory = path;
  }

  public string D() {
    return this.ProcessedDirectory;
  }

  /// <summary>
  /// x is passed to the engine through R in Jw.
  /// </summary>
  public void L(string path) {
    if (!path.EndsWith("\\", System.StringComparison.Ordinal)) path = path + "\\";
    this.x = path;
  }

  public void i(string value) {
    this.y = value;
  }

  public void S(string value) {
    this.H = value;
  }

  public void C(string value) {
    this.bpe = value;
  }

  public void Y(string value) {
    this.bpg = value;
  }

  public void u(string value) {
    this.bpf = value;
  }

  public ew ParseInstruction(string path) {
    try {
      ew instruction = new ew();
      this.xml.Bi(path);

      string participant;
      string requirement;
      participant = this.GetAttrValue(path, "ParticipantID");
      if (!participant.Equals(this.ParticipantId)) return null;
      requirement = this.GetAttrValue(path, "Requirement");
      string responseId = this.GetAttrValue(path, "ResponseID");
      if (requirement.Equals("Always")) instruction.I = eM.RequirementAlways;
      else if (requirement.Equals("Optional")) instruction.I = eM.RequirementOptional;
      else if (requirement.Equals("WhenFailed")) instruction.I = eM.B;
      instruction.W = responseId;
      return instruction;
    } catch (System.Exception) {
      return null;
    }

  }

  /// <summary>
  /// Extends ParseInstruction with the Format and MultipartIndex values. It returns null for
  /// another participant's node or on failure, and logs the failure to bpj.
  /// </summary>
  public ed ParseUploadInstruction(string path) {
    try {
      ew instruction = this.ParseInstruction(path);
      if (instruction == null) return null;

      ed upload = new ed();
      upload.I = instruction.I;
      upload.W = instruction.W;

      string format;
      format = this.GetAttrValue(path, "Format");
      if (format.Equals("Transport")) upload.v = eM.o;
      else if (format.Equals("Payload")) upload.v = eM.FormatPayload;

      // A separate try means a bad index does not discard the upload. For example, "2" gives c =
      // 2, while a missing attribute yields "" and Convert.ToInt32 throws, which leaves c at 0.
      try {
        string appliesTo = path + "/AppliesTo";
        upload.c = System.Convert.ToInt32(this.GetAttrValue(appliesTo, "MultipartIndex"));
      } catch {
      }
      return upload;
    } catch (System.Exception e) {
      this.bpj = this.bpj + "[InSitu.cs] ParseUploadInstructions - Error: " + e.Message + "\r\n";
      return null;
    }
  }

  /// <summary>
  /// Returns null when the Send node belongs to another participant. A later Report overwrites an
  /// earlier one. Uploads that fail to parse or have an unknown format are dropped.
  /// </summary>
  public eg ParseSendInstructions(string path) {
    if (!this.GetAttrValue(path, "ParticipantID").Equals(this.ParticipantId)) return null;
    eg instructions = new eg();
    this.xml.Bi(path);
    // The child count is taken once after Bi on the parent. For example, with 3 children the loop
    // visits path/[1], path/[2] and path/[3].
    int count = this.xml.yK().Count;
    for(int i = 1; i <= count; i++) {
      string childPath = path + "/[" + i.ToString() + "]";
      this.xml.Bi(childPath);
      string name = this.xml.yG();
      if (name.Equals("Report")) instructions.P = this.ParseInstruction(childPath);
      else if (name.Equals("Upload")) {
        ed upload = this.ParseUploadInstruction(childPath);
        if (upload != null) {
          if (upload.v == eM.FormatPayload) instructions.j.Add(upload);
          else if (upload.v == eM.o) instructions.e = upload;
        }
      }
    }
    return instructions;
  }

  /// <summary>
  /// Same first pass as ParseSendInstructions: Report goes to P, Payload uploads go to s, and the
  /// Transport upload goes to I. A second pass picks up Verify children by their
  /// VerificationAspect.
  /// </summary>
  public et ParseReceiveInstructions(string path) {
    if (!this.GetAttrValue(path, "ParticipantID").Equals(this.ParticipantId)) return null;

    et instructions = new et();
    this.xml.Bi(path);

    int count = this.xml.yK().Count;
    for(int i = 1; i <= count; i++) {
      string childPath = path + "/[" + i.ToString() + "]";
      this.xml.Bi(childPath);
      string name = this.xml.yG();
      if (name.Equals("Report")) instructions.P = this.ParseInstruction(childPath);
      else if (name.Equals("Upload")) {
        ed upload = this.ParseUploadInstruction(childPath);
        if (upload != null) {
          if (upload.v == eM.FormatPayload) instructions.s.Add(upload);
          else if (upload.v == eM.o) instructions.I = upload;
        }
      }
    }

    // The Verify pass has its own try, so a failure here keeps the Report and Upload results
    // already gathered and only logs the error.
    try {
      ///Look for any Verify messages

      this.xml.Bi(path);
      int verifyCount = this.xml.yK().Count;
      for(int i = 1; i <= verifyCount; i++) {
        string childPath = path + "/[" + i.ToString() + "]";
        this.xml.Bi(childPath);
        if (this.xml.yG().Equals("Verify")) {
          string aspect = this.GetAttrValue(childPath, "VerificationAspect");
          // Aspect names must match exactly, and unknown aspects are ignored. A repeated
          // Encryption, Signature or Compression aspect overwrites the earlier one, while
          // Content-Disposition entries accumulate.
          if (aspect.Equals("Encryption")) instructions.J = this.ParseInstruction(childPath);
          else if (aspect.Equals("Signature")) instructions.e = this.ParseInstruction(childPath);
          else if (aspect.Equals("Compression")) instructions.B = this.ParseInstruction(childPath);
          else if (aspect.Equals("Content-Disposition")) {
            ew disposition = this.ParseInstruction(childPath);
            instructions.c.Add(disposition);
          }
        }
      }
    } catch (System.Exception e) {
      this.bpj = this.bpj + "[InSitu.cs] ParseReceiveInstructions - Error: " + e.Message + "\r\n";
    }

    return instructions;
  }

  /// <summary>
  /// Returns the named attribute of the node at path. When Bi throws, it returns an empty string
  /// and logs the error. Callers compare the result with Equals directly, and an absent attribute
  /// looks the same as an empty one.
  /// </summary>
  private string GetAttrValue(string path, string attribute) {
    try {
      this.xml.Bi(path);
      return this.FindAttribute(attribute);
    } catch (System.Exception e) {
      this.bpj = this.bpj + "[InSitu.cs] GetAttrValue(" + path + ", " + attribute + ") - Error: " + e.Message + "\r\n";
      return "";
    }
  }

  /// <summary>
  /// Linear scan of yQ that returns the first attribute whose name matches exactly, case included,
  /// or "" when none matches.
  /// </summary>
  private string FindAttribute(string name) {
    foreach (qv attribute in this.xml.yQ()) {
      if (attribute.j().Equals(name)) {
        return attribute.n();
      }
    }
    return "";
  }

  /// <summary>
  /// Case-insensitive match of "true" or "1". For example, "TRUE" gives true, while "yes", "0" and
  /// "" give false.
  /// </summary>
  private bool ParseBool(string value) {
    string lower = value.ToLower();
    return lower.Equals("true") ||
        lower.Equals("1");
  }

  /// <summary>
  /// Builds an ex from the file. It throws when the protocol is neither AS2 nor AS1, when this
  /// participant is neither originator nor recipient, or when the algorithm is not 3DES for
  /// encryption or SHA-1 for signing. Most missing attributes only produce empty strings or false.
  /// </summary>
  public ex Je(string fileName) {
    this.bpj = this.bpj + "[InSitu.cs] Parse XML requested. Filename: " + fileName + "\r\n";

    ex test = new ex();

    test.P = null;

    Jor.B(this.xml.Im());

    this.xml.ik(true);

    Jor.B(this.xml.iF(fileName));


    this.xml.Bi(DescriptionPath + "/TargetParticipant");
    string targetParticipant = this.xml.yf();

    test.D = this.GetAttrValue(DescriptionPath + "/Reason", "Protocol");
    // Exact-case check, so "as2" is rejected.
    if (!test.D.Equals("AS2")&&!test.D.Equals("AS1")) throw new System.Exception("Wrong protocol.");



    // For Multipart-Related, only PayloadPart children add entries. Any other child adds neither a
    // file nor a type, which keeps Y and H the same length.
    if (this.GetAttrValue(TransmissionPath + "/Payload", "Type").Equals("Multipart-Related")) {
      ///Get all parts

      this.xml.Bi(TransmissionPath + "/Payload");
      int partCount = this.xml.yK().Count;
      for(int i = 1; i <= partCount; i++) {
        this.xml.Bi(TransmissionPath + "/Payload/[" + i.ToString() + "]");
        if (this.xml.yG().Equals("PayloadPart")) {
          string partFile = this.GetAttrValue(TransmissionPath + "/Payload/[" + i.ToString() + "]", "Filename");
          test.Y.Add(partFile);

          string contentType;
          // The content type is derived from Type. "XML" gives application/xml, and "Binary" gives
          // application/binary, which is then mapped to application/octet-stream. A missing Type
          // yields just "application/".
          contentType = "application/" + this.GetAttrValue(TransmissionPath + "/Payload/[" + i.ToString() + "]", "Type").ToLower();
          if(contentType.Equals("application/binary")) contentType = "application/octet-stream";
          test.H.Add(contentType);
        }
      }
    } else {
      string contentType;
      test.Y.Add(this.GetAttrValue(TransmissionPath + "/Payload", "Filename"));

      contentType = "application/" + this.GetAttrValue(TransmissionPath + "/Payload", "Type").ToLower();
      if(contentType.Equals("application/binary")) contentType = "application/octet-stream";
      test.H.Add(contentType);
    }
    // Writes each file name in the payload directory to the console. GetFiles throws when the
    // directory does not exist, which makes Je fail.
    System.IO.DirectoryInfo payloadDirectory;
    payloadDirectory = new System.IO.DirectoryInfo(this.GetPayloadDirectory());

    System.IO.FileInfo[] files;
    files = payloadDirectory.GetFiles();
    foreach (System.IO.FileInfo file in files) {
      System.Console.WriteLine(file.Name);
    }


    test.Originator = this.GetAttrValue(TransmissionPath + "/Originator", "ParticipantID");
    test.Recipient = this.GetAttrValue(TransmissionPath + "/Recipient", "ParticipantID");
    test.IsRecipient = false;
    test.IsOriginator = false;
    // Both flags can be true when Originator and Recipient are both this participant. In that case
    // the Send and Receive branches below apply for both roles.
    if (test.Originator.Equals(this.ParticipantId)) {
      /*we are the originator of the message*/
      test.IsOriginator = true;
    }
    if (test.Recipient.Equals(this.ParticipantId)) {
      /*we are the receiver of the message*/
      test.IsRecipient = true;
    }
    this.bpj = this.bpj + "[InSitu.cs] Sender: " + test.Originator + "; Receiver: " + test.Recipient + "\r\n";
    if (!test.IsOriginator && !test.IsRecipient) throw new System.Exception("Target system is not the originator or recipient.");

    test.UseTls = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/Transport/HTTP", "TLS"));
    test.y = this.GetAttrValue(TransmissionPath + "/Settings/Transport/SMTP", "To");

    test.c = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Compression"));
    test.h = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Signed"));
    test.n = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity", "Encrypted"));

    test.Url = this.GetAttrValue(TransmissionPath + "/Settings/Transport/HTTP", "URL");
    this.bpj = this.bpj + "[InSitu.cs] Security: SSL: " + test.UseTls.ToString() + " Compression: " + test.c.ToString() + "Sign: " + test.h.ToString() + " Encrypt: " + test.n.ToString() + "\r\n";

    // The algorithm and certificate are read only when the matching flag is set. For example,
    // Encrypted="true" with Name "AES" throws.
    if (test.n) {
      test.SymmetricAlgorithm = this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/SymmetricAlgorithm", "Name");
      if (!test.SymmetricAlgorithm.Equals("3DES")) throw new System.Exception("Unsupported symmetric algorithm.");

      test.box = this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Encryption/EncryptionCertificate", "Filename");
    }
    if (test.h) {
      test.HashAlgorithm = this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/HashAlgorithm", "Name");
      if (!test.HashAlgorithm.Equals("SHA-1")) throw new System.Exception("Unsupported hashing algorithm.");

      test.j = this.GetAttrValue(TransmissionPath + "/Settings/PayloadSecurity/Signature/SigningCertificate", "Filename");
    }

    // GetAttrValue catches its own errors, so b becomes false only when this Bi call throws.
    // Missing Signed or Sync attributes just read as false.
    try {
      this.xml.Bi(TransmissionPath + "/Settings/MDN");
      test.i = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/MDN", "Signed"));
      if (test.i) {
        test.p = this.GetAttrValue(TransmissionPath + "/Settings/MDN/SigningCertificate", "Filename");
      }

      test.E = this.ParseBool(this.GetAttrValue(TransmissionPath + "/Settings/MDN", "Sync"));
      test.b = true;
    } catch (System.Exception) {
      test.b = false;
    }
    // For an asynchronous MDN, boy is true when the option contains HTTPS in any letter case. An
    // empty option is logged and leaves boy false.
    if (test.b && !test.E) {
      try {
        string receiptOption;
        receiptOption = this.GetAttrValue(TransmissionPath + "/Settings/MDN", "Receipt-Delivery-Option");
        if (receiptOption.Equals("")) {
          this.bpj = this.bpj + "[InSitu.cs] Error: No Receipt-Delivery-Option for async MDN.\r\n";
          test.boy = false;
        } else {
          this.bpj = this.bpj + "[InSitu.cs] ReceiptDeliveryOption in test case: " + receiptOption + "\r\n";
          test.boy = receiptOption.ToUpper().IndexOf("HTTPS", System.StringComparison.Ordinal) != -1;
        }
      } catch (System.Exception) {
      }
    }
    if(test.D=="AS2"){
     test.G = this.GetAttrValue(TransmissionPath + "/Settings/Headers", "AS2-From");
     test.U = this.GetAttrValue(TransmissionPath + "/Settings/Headers", "AS2-To");
    }
    else if(test.D=="AS1"){
     test.G = this.GetAttrValue(TransmissionPath + "/Settings/Headers", "AS-From");
     test.U = this.GetAttrValue(TransmissionPath + "/Settings/Headers", "AS-To");
    }
    this.bpj = this.bpj + "[InSitu.cs] AS2From: " + test.G + "; AS2To: " + test.U + "\r\n";

    // Walks the Instructions children and skips nodes for other participants. When several nodes
    // match the same role, a later node overwrites an earlier one.
    this.xml.Bi(InstructionsPath);
    int instructionCount = this.xml.yK().Count;
    int index = 1;
    while (index <= instructionCount) {
      string nodePath = InstructionsPath + "/[" + index.ToString() + "]";
      string nodeParticipant = this.GetAttrValue(nodePath, "ParticipantID");
      // The index must advance before continue; otherwise the loop would revisit the same node
      // forever.
      if (!nodeParticipant.Equals(this.ParticipantId)) {
        index = index + 1;
        //Go to the next node

        continue;
      }

      this.xml.Bi(nodePath);
      // Role pairing: Send with Payload applies as originator, Send with MDN as recipient, Receive
      // with MDN as originator, and Receive with Payload as recipient.
      if (this.xml.yG().Equals("Send")) {
        if (test.IsOriginator) {
          if (this.GetAttrValue(nodePath, "DataType").Equals("Payload")) test.boz = this.ParseSendInstructions(nodePath);
        }
        if (test.IsRecipient) {
          if (this.GetAttrValue(nodePath, "DataType").Equals("MDN")) test.bpa = this.ParseSendInstructions(nodePath);
        }
      }

      if (this.xml.yG().Equals("Receive")) {
        if (test.IsOriginator) {
          if (this.GetAttrValue(nodePath, "DataType").Equals("MDN")) test.d = this.ParseReceiveInstructions(nodePath);
        }
        if (test.IsRecipient) {
          if (this.GetAttrValue(nodePath, "DataType").Equals("Payload")) test.bpb = this.ParseReceiveInstructions(nodePath);
        }
      }
      if(this.xml.yG().Equals("EvaluateTest")){
       test.P = this.ParseInstruction(nodePath);//P only has one section
      }

      index = index + 1;
    }

    this.bpj = this.bpj + "[InSitu.cs] XML was successfully parsed.\r\n";
    return test;
  }

  public ex t() {
    return this.testCase;
  }

  /// <summary>
  /// On failure the previous testCase is kept and the whole debug log is thrown, with a tab
  /// inserted before each CRLF. Filename is set only after success and stores the bare name that JM
  /// uses.
  /// </summary>
  public void JB(string fileName) {
    try {
      this.testCase = this.Je(this.J + fileName);
    } catch (System.Exception) {
      throw new System.Exception("Could not parse test! DebugInfo: " + this.bpj.Replace("\r\n", "\t\r\n"));
    }
    this.testCase.Filename = fileName;
  }

  /// <summary>
  /// To and From header values of the loaded case, or "" before any JB succeeds.
  /// </summary>
  public string S() {
    return this.testCase == null ? "" : this.testCase.U;
  }

  public string M() {
    return this.testCase == null ? "" : this.testCase.G;
  }

  /// <summary>
  /// Moves a handled request from J to ProcessedDirectory by copying and then deleting. If the copy
  /// fails (File.Copy also throws when the target already exists), the message is returned and the
  /// source stays. A delete failure is appended after " | ". An empty result means both steps
  /// succeeded.
  /// </summary>
  public string JM(ex test) {
    string fileName = test.Filename;
    string errors = "";
    try {
      System.IO.File.Copy(this.J + fileName, this.ProcessedDirectory + fileName);
    } catch (System.Exception e) {
      return errors + e.Message;
    }
    try {
      System.IO.File.Delete(this.J + fileName);
    } catch (System.Exception e) {
      errors = errors + " | " + e.Message;
    }
    return errors;
  }

  /// <summary>
  /// Applies the loaded test case to the engine and runs it, returning "OK" or error text. Setup
  /// and run are in separate try blocks, so setup errors carry the debug log and run errors carry
  /// the engine's debuginfo.
  /// </summary>
  public string Jw(AsyncAs2SenderEngine transfer) {
    try {
      JPa profile;
      profile = new JPa(null, this);

      profile.IZ(this.ConfigDirectory);

      Jor.B(profile.yU("self"));

      if (this.testCase == null) throw new System.Exception("No test case!");

      Jex message = transfer.k();
      // Y[0] and H[0] become the main message. Each further file in Y is added as a Jew attachment
      // built from O plus that name.
      message.B(this.O + (string)this.testCase.Y[0]);
      message.w(((string)this.testCase.H[0]));

      //Add attachements if any

      if (this.testCase.Y.Count > 1) {
        for(int i = 1; i < this.testCase.Y.Count; i++) {
          Jew attachment = new Jew(this.O + ((string)this.testCase.Y[i]));

          transfer.wT().Add(attachment);
        }
      }
      transfer.han = this.testCase.G;
      transfer.hao = this.testCase.U;
      transfer.R(this.x);
      this.bpj = this.bpj + "[InSitu.cs] Performing test. AS2From: " + transfer.han + "; AS2To = " + transfer.hao + "\r\n";
      if (profile.nf() == null) throw new System.Exception("Could not load personal information.");
      transfer.gF(this.testCase.Url);
      if (this.testCase.UseTls) {
        transfer.Dr(true);
      }

      if (this.testCase.c)transfer.o(1);

      if (this.testCase.h) {
        transfer.YU(profile.nO());
      }

      // Without encryption, L receives an empty string. With encryption, the certificate list is
      // cleared and holds only the certificate at J plus box.
      if (!this.testCase.n) {
        transfer.L("");
      } else {
        transfer.hbp.B().Clear();
        transfer.hbp.B().Add(new No(Path.Combine(this.J, this.testCase.box)));
      }

      // With an MDN requested, an unsigned MDN passes an empty string to YY and a signed one loads
      // the certificate at J plus p. An asynchronous MDN uses the profile's AsyncMDNSSLUrl when
      // boy is true and nS otherwise.
      if (this.testCase.b) {
        transfer.Yp(transfer.han);

        if (!this.testCase.i) {
          transfer.YY("");
        } else {
          transfer.Yo(new No(Path.Combine(this.J, this.testCase.p)));
        }

        if (!this.testCase.E) {
          if (this.testCase.boy) {
            string asyncMdnUrl;
            asyncMdnUrl = Jor.o<string>(profile.yf("AsyncMDNSSLUrl"));
            transfer.YB(asyncMdnUrl);
          } else {
            transfer.YB(profile.nS());
          }
        }
      }
      this.bpj = this.bpj + "[InSitu.cs] Set all InSitu configuration.";
      transfer.pc(this.testCase);
      transfer.pR(this);
    } catch (System.Exception e) {
      return " ERROR: " + e.Message + "; \r\nDebug Info: " + this.bpj;///Else something went wrong - debug

    }
    try {
      ///Now lets see what happens

      Jor.B(transfer.Ly());
      this.bpj = this.bpj + "[InSitu.cs] InSitu test was successful.";
      return "OK";
    } catch (System.Exception e) {
      // The null-conditional call turns a null debuginfo value into empty text instead of
      // throwing.
      return "[InSitu.cs] ERROR in InSitu: " + transfer.U("debuginfo")?.ToString() + " - " + e.Message;
    }
  }
}
}
namespace alviVia{
/// <summary>
/// Completes a request by flushing the request body through its adapter. The protected constructor
/// leaves the adapter null for subclasses that override Complete.
/// </summary>
internal class RequestControl {

  private RequestAdapter request=null;///Interface to the OS specific implementation of input stream
  ///Dereferences the input stream, etc

  protected RequestControl(){  }
  public RequestControl(RequestAdapter request){
    this.request=request;
  }

  public virtual void Complete() {
    this.request.Flush();
  }
}
}
namespace alviVia{
/// <summary>
/// Wraps a CoreRequest. When synchronous I/O is not allowed, GetInputStream returns a
/// SyncOverAsyncStream over the body, so synchronous reads go through ReadAsync.
/// </summary>
internal class RequestAdapter {
  private CoreRequest request = null;

  private NameValueCollection headers = null;

  private SyncOverAsyncStream asyncStream = null;

  protected RequestAdapter() {
  }

  public RequestAdapter(CoreRequest request, bool allowSynchronousIO) {
    this.request = request;
    if (!allowSynchronousIO) {
      this.asyncStream = new SyncOverAsyncStream(request.GetBody());
    }
  }

  public virtual System.IO.Stream GetInputStream() {
    return this.asyncStream == null ? this.request.GetBody() : this.asyncStream;
  }
  public virtual string GetHostAddress() {
    return this.request.GetHost().GetValue();
  }
  public virtual string GetApplicationPath() {
    return System.Environment.CurrentDirectory;
  }
  /// <summary>
  /// Reuses one collection and clears it on each call, so a collection returned earlier is changed
  /// by the next call.
  /// </summary>
  public virtual NameValueCollection GetHeaders() {
    if (this.headers == null) this.headers = new NameValueCollection();
    else this.headers.Clear();

    foreach(System.Collections.Generic.KeyValuePair<string, string> header in this.request.GetHeaders()) {
      this.headers.Add(header.Key.ToString(), header.Value.ToString());
    }
    return this.headers;
  }
  /// <summary>
  /// Adds to CoreRequest's own dictionary, which was filled once at construction. Dictionary.Add
  /// throws when the key already exists.
  /// </summary>
  public virtual void AddHeader(string name, string value) {
    this.request.GetHeaders().Add(name, value);
  }

  /// <summary>
  /// Flushes the raw body, not the SyncOverAsyncStream wrapper.
  /// </summary>
  public virtual void Flush() {
    this.request.GetBody().Flush();
  }

  public virtual System.IO.Stream GetBufferlessInputStream() {
    return this.GetInputStream();
  }

  /// <summary>
  /// The option is ignored, and both variants return the same stream as GetInputStream().
  /// </summary>
  public virtual System.IO.Stream GetInputStream(bool option) {
    return this.GetInputStream();
  }
}

/// <summary>
/// Synchronous Stream over an inner stream. Read, Write and Flush block on the inner stream's
/// ReadAsync, WriteAsync and FlushAsync, found once by reflection in the constructor. Seek, Length,
/// Position and SetLength pass straight through.
/// </summary>
internal sealed class SyncOverAsyncStream : Stream {
  private Stream inner;
  private System.Reflection.MethodInfo writeAsync = null;
  /*Write*/

  private System.Reflection.MethodInfo readAsync = null;
  /*Read*/

  private System.Reflection.MethodInfo flushAsync = null;
  /*Flush*/

  public SyncOverAsyncStream(Stream inner) {
    this.inner = inner;
    // GetMethod returns null when no public method has this exact signature. The matching Invoke
    // method then throws Jqo on first use instead of at construction.
    this.writeAsync = inner.GetType().GetMethod("WriteAsync",
        new System.Type[] {typeof(byte[]), typeof(int), typeof(int)
      });
    this.readAsync = inner.GetType().GetMethod("ReadAsync", new System.Type[] {
      typeof(byte[]), typeof(int), typeof(int)
    });
    this.flushAsync = inner.GetType().GetMethod("FlushAsync", new System.Type[] {
      });
  }

  public override bool CanRead {
    get {
      return this.inner.CanRead;
    }
  }
  public override bool CanSeek {
    get {
      return this.inner.CanSeek;
    }
  }
  public override bool CanWrite {
    get {
      return this.inner.CanWrite;
    }
  }
  public override long Length {
    get {
      return this.inner.Length;
    }
  }
  public override long Position {
    get {
      return this.inner.Position;
    }
    set {
      this.inner.Position = value;
    }
  }
  public override void Flush() {
    // Wait blocks the calling thread, and a faulted task surfaces as an AggregateException.
    InvokeFlush().Wait();
  }
  public override long Seek(long offset, System.IO.SeekOrigin origin) {
    return this.inner.Seek(offset, origin);
  }
  public override void SetLength(long length) {
    this.inner.SetLength(length);
  }
  public override void Write(byte[] buffer, int offset, int count) {
    this.InvokeWrite(buffer, offset, count).Wait();
  }
  public override int Read(byte[] buffer, int offset, int count) {
    System.Threading.Tasks.Task<int> task = this.InvokeRead(buffer, offset, count);
    task.Wait();
    return task.Result;
  }
  /// <summary>
  /// A read of 0 bytes means end of stream and becomes -1; otherwise the result is the byte value
  /// from 0 to 255.
  /// </summary>
  public override int ReadByte() {
    byte[] buffer = new byte[1];
    int read = this.Read(buffer, 0, 1);
    return read == 0 ? -1 : buffer[0];
  }
  public System.Threading.Tasks.Task InvokeWrite(byte[] buffer, int offset, int count) {
    if (this.writeAsync != null) {
      return this.writeAsync.Invoke(this.inner, new object[] {
        buffer, offset, count
        }) as System.Threading.Tasks.Task;
    } else {
      throw new Jqo("Not avaliable");
    }
  }
  public System.Threading.Tasks.Task<int> InvokeRead(byte[] buffer, int offset, int count) {
    if (this.readAsync != null) {
      return this.readAsync.Invoke(this.inner, new object[] {
        buffer, offset, count
        }) as System.Threading.Tasks.Task<int>;
    } else {
      throw new Jqo("Not avaliable");
    }
  }
  public System.Threading.Tasks.Task InvokeFlush() {
    if (this.flushAsync != null) {
      return this.flushAsync.Invoke(this.inner, new object[] {
        }) as System.Threading.Tasks.Task;
    } else {
      throw new Jqo("Not avaliable");
    }
  }
}
}
namespace alviVia{
/// <summary>
/// Wraps the ev response. Write and Flush use the synchronous stream calls when allowSynchronousIO
/// is true, and otherwise call WriteAsync or FlushAsync by reflection and wait on the task.
/// </summary>
internal class ResponseAdapter {
  private ev response = null;

  private bool allowSynchronousIO = true;

  private SyncOverAsyncStream asyncStream = null;

  protected ResponseAdapter() {
  }

  public ResponseAdapter(ev response, bool allowSynchronousIO) {
    this.response = response;
    this.allowSynchronousIO = allowSynchronousIO;
    if (!allowSynchronousIO) this.asyncStream = new SyncOverAsyncStream(response.a());
  }

  public virtual void SetStatusCode(int statusCode) {
    this.response.j(statusCode);
  }
  public virtual int GetStatusCode() {
    return this.response.D();
  }
  public virtual System.IO.Stream GetOutputStream() {
    return this.asyncStream == null ? this.response.a() : this.asyncStream;
  }

  public virtual void AddHeader(string name, string value) {
    this.response.P().t(name, value);
  }
  public virtual void Write(byte[] data) {
    if (this.allowSynchronousIO) {
      this.response.a().Write(data, 0, data.Length);
    } else {
      // The async method is looked up again on every call, unlike SyncOverAsyncStream, which looks
      // it up once.
      System.Threading.Tasks.Task task = (System.Threading.Tasks.Task) this.response.a().GetType().GetMethod("WriteAsync",
          new System.Type[] {
        typeof(byte[]), typeof(int), typeof(int)
        }).Invoke(this.response.a(), new object[] {
        data, 0, data.Length
      });
      task.Wait();
    }
  }
  public virtual void Flush() {
    if (this.allowSynchronousIO) {
      this.response.a().Flush();
    } else {
      System.Threading.Tasks.Task task = (System.Threading.Tasks.Task)
          this.response.a().GetType().GetMethod("FlushAsync", new System.Type[] {}).Invoke(this.response.a(), new object[] {});
      task.Wait();
    }
  }

  public virtual void Close() {
    this.response.a().Close();
  }
  /// <summary>
  /// Encodes the text as UTF-8 and then takes the byte path. For example, "é" becomes two bytes.
  /// </summary>
  public virtual void Write(string text) {
    byte[] data = System.Text.Encoding.UTF8.GetBytes(text);
    this.Write(data);
  }
  /// <summary>
  /// Always throws; only LegacyResponseAdapter provides End.
  /// </summary>
  public virtual void End() {
    throw new System.Exception("End() is not supported for CoreCLR.");
  }
}
}
namespace alviVia{
/// <summary>
/// Built from an ASP.NET Core HttpContext passed as object. It reads AllowSynchronousIO from
/// IHttpBodyControlFeature and creates the request, response and control adapters with that
/// setting.
/// </summary>
internal class WebContext {
  private ContextHolder holder = null;

  private RequestAdapter request = null;

  private ResponseAdapter response = null;

  private RequestControl control = null;

  protected WebContext() {
  }

  public WebContext(object context) {
    if (context != null) {
      System.Type contextType;
      // The type is found by name, so no compile-time reference to ASP.NET Core is needed, and any
      // other object type is rejected.
      contextType = LegacyWebContext.FindType("Microsoft.AspNetCore.Http.HttpContext");
      if (contextType == null || !contextType.IsAssignableFrom(context.GetType())) {
        throw new Jqo("Only accept Microsoft.AspNetCore.Http.HttpContext");
      }
    }
    this.holder = new ContextHolder(context);

    // Defaults to false, so the async wrappers are used unless the feature is found and reports
    // true. Any reflection failure below keeps the default.
    bool allowSynchronousIO = false;
    object features = context.GetType().GetProperty("Features").GetValue(context, null);
    if (features != null) {
      try {
        System.Type featureCollectionType;
        featureCollectionType = features.GetType().GetInterface("IFeatureCollection");
        System.Reflection.MethodInfo getMethod;
        getMethod = featureCollectionType.GetMethod("Get");
        System.Type bodyControlType;
        bodyControlType = LegacyWebContext.FindType("Microsoft.AspNetCore.Http.Features.IHttpBodyControlFeature");
        System.Reflection.MethodInfo getBodyControl;
        // Builds Features.Get<IHttpBodyControlFeature>() by reflection. The result is null when
        // the feature is not registered.
        getBodyControl = getMethod.MakeGenericMethod(new System.Type[] {
          bodyControlType
          });
        object bodyControl;
        bodyControl = getBodyControl.Invoke(features, null);
        if (bodyControl != null) {
          System.Reflection.PropertyInfo allowProperty;
          allowProperty = bodyControlType.GetProperty("AllowSynchronousIO");
          allowSynchronousIO = (bool)allowProperty.GetValue(bodyControl, null);
        }
      } catch {}

      this.request = new RequestAdapter(new CoreRequest(context.GetType().GetProperty("Request").GetValue(context, null)), allowSynchronousIO);


      this.response = new ResponseAdapter(new ev(context.GetType().GetProperty("Response").GetValue(context, null)), allowSynchronousIO);
    }

    this.control = new RequestControl(this.request);
  }

  /// <summary>
  /// Returns the System.Web-based context. It is null when System.Web.HttpContext is not loaded or
  /// has no current instance.
  /// </summary>
  public static WebContext GetCurrent() {
    return LegacyWebContext.Create();
  }

  public virtual RequestAdapter GetRequest() {
    return this.request;
  }
  public virtual ResponseAdapter GetResponse() {
    return this.response;
  }
  public virtual RequestControl GetControl() {
    return this.control;
  }
}
}
namespace alviVia{
/// <summary>
/// Completes a System.Web request by invoking CompleteRequest on the application object. It does
/// nothing when the application is null.
/// </summary>
internal class LegacyRequestControl : RequestControl {
  private object lockObject = new System.Object();
  private object application = null;

  private System.Reflection.MethodInfo completeRequest=null;

  public LegacyRequestControl(object application) {
    this.application = application;
  }
  public override void Complete() {
    if (this.application != null) {
      if (this.completeRequest == null) {
        lock (this.lockObject) {
          // Second check inside the lock, so only one thread performs the lookup. A null lookup
          // result is retried on the next call.
          if (this.completeRequest == null) {
            System.Reflection.MethodInfo method;
            method = this.application.GetType().GetMethod("CompleteRequest");
            this.completeRequest = method;
          }
        }
      }
      if (this.completeRequest != null) {
        this.completeRequest.Invoke(this.application, null);
      }
    }
  }
}
}
namespace alviVia{
/// <summary>
/// Resolves host types by name and builds a context over System.Web.HttpContext.Current. Its
/// private adapter fields are separate from WebContext's, and the overridden getters return these
/// fields.
/// </summary>
internal class LegacyWebContext : WebContext {
  private static object typeLock = new System.Object();
  private static System.Type httpContextType = null;
  private static System.Collections.Concurrent.ConcurrentDictionary<string,
      System.Type> typeCache = new System.Collections.Concurrent.ConcurrentDictionary<
      string, System.Type>();
  /// <summary>
  /// Scans loaded assemblies in order and returns the first match. Only hits are cached, so a miss
  /// rescans on the next call and can succeed once the assembly has been loaded.
  /// </summary>
  public static System.Type FindType(string typeName) {
    System.Type cached = null;
    if (LegacyWebContext.typeCache.TryGetValue(typeName, out cached)) {
      return cached;
    }
    foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies()) {
      System.Type type = assembly.GetType(typeName);
      if (type != null) {
        // The indexer assignment lets two threads store the same key without throwing, unlike
        // TryAdd-style failures.
        LegacyWebContext.typeCache[typeName]=type;
        return type;
      }
    }
    return null;
  }

  /// <summary>
  /// Double-checked lazy lookup. A null result is not kept, so the lock is taken on every call
  /// while System.Web is absent.
  /// </summary>
  private static System.Type GetHttpContextType() {
    if (LegacyWebContext.httpContextType != null) return LegacyWebContext.httpContextType;
    lock (LegacyWebContext.typeLock) {
      if (LegacyWebContext.httpContextType != null) return LegacyWebContext.httpContextType;
      LegacyWebContext.httpContextType = FindType("System.Web.HttpContext");
    }
    return LegacyWebContext.httpContextType;
  }

  public static LegacyWebContext Create() {
    LegacyWebContext result = null;
    System.Type contextType;
    contextType = LegacyWebContext.GetHttpContextType();
    if (contextType != null) {
      object current;
      current = contextType.GetProperty("Current").GetValue(null, null);
      if (current != null) {
        // LegacyWebContext(object) runs the protected WebContext constructor, so none of the
        // ASP.NET Core checks or adapters are created. The reflected ApplicationInstance, Request
        // and Response objects are wrapped instead.
        result=new LegacyWebContext(current);
        object application;
        application = current.GetType().GetProperty("ApplicationInstance").GetValue(current, null);
        result.control =new LegacyRequestControl(application);
        object request;
        request = current.GetType().GetProperty("Request").GetValue(current, null);
        result.request =new LegacyRequestAdapter(request);
        object response;
        response = current.GetType().GetProperty("Response").GetValue(current, null);
        result.response =new LegacyResponseAdapter(response);
      }
    }
    return result;
  }

  private LegacyRequestControl control = null;

  private LegacyRequestAdapter request = null;

  private LegacyResponseAdapter response = null;

  private object context = null;

  public LegacyWebContext(object context) {
    this.context = context;
  }
  public override RequestAdapter GetRequest() {
    return this.request;
  }
  public override ResponseAdapter GetResponse() {
    return this.response;
  }
  public override RequestControl GetControl() {
    return this.control;
  }
}
}
namespace alviVia{
/// <summary>
/// Reads System.Web request members by reflection on every call. With a null request it returns ""
/// or null instead of throwing.
/// </summary>
internal class LegacyRequestAdapter : RequestAdapter {

  private object request = null;

  public LegacyRequestAdapter(object request) {
    this.request = request;
  }
  public override string GetHostAddress() {
    if (this.request != null) {
      System.Reflection.PropertyInfo property;
      property = this.request.GetType().GetProperty("UserHostAddress");
      return (string)property.GetValue(this.request, null);
    } else return "";
  }

  public override NameValueCollection GetHeaders() {
    if (this.request != null) {
      return (NameValueCollection)this.request.GetType().GetProperty("Headers").GetValue(this.request, null);
    } else return null;
  }
  public override System.IO.Stream GetInputStream() {
    if (this.request != null) {
      return (System.IO.Stream)this.request.GetType().GetProperty("InputStream").GetValue(this.request, null);
    } else return null;
  }
  public override string GetApplicationPath() {
    if (this.request != null) {
      return (string)this.request.GetType().GetProperty("PhysicalApplicationPath").GetValue(this.request, null);
    } else return "";
  }
  public override System.IO.Stream GetBufferlessInputStream() {
    if (this.request != null) {
      return (System.IO.Stream)this.request.GetType().GetMethod("GetBufferlessInputStream", new System.Type[] {}).Invoke(this.request, null);
    } else return null;
  }
}
}
namespace alviVia{
/// <summary>
/// Maps response operations onto System.Web members by reflection: Write(byte[]) calls BinaryWrite,
/// and End is supported. Each member does nothing, or returns 0 or null, when the response is null.
/// </summary>
internal class LegacyResponseAdapter : ResponseAdapter {
  private object response = null;

  public LegacyResponseAdapter(object response) {
    this.response = response;
  }
  public override int GetStatusCode() {
    if (this.response != null) {
      return (int)this.response.GetType().GetProperty("StatusCode").GetValue(this.response, null);
    } else return 0;
  }
  public override void SetStatusCode(int statusCode) {
    if (this.response != null) {
      this.response.GetType().GetProperty("StatusCode").SetValue(this.response, statusCode, null);
    }
  }

  public override System.IO.Stream GetOutputStream() {
    if (this.response != null) {
      return (System.IO.Stream)this.response.GetType().GetProperty("OutputStream").GetValue(this.response, null);
    } else return null;
  }

  public override void AddHeader(string name, string value) {
    if (this.response != null) {
      this.response.GetType().GetMethod("AddHeader", new System.Type[] {typeof(string), typeof(string)}).Invoke(this.response, new object[] {name, value});
    }
  }

  public override void Write(byte[] data) {
    if (this.response != null) {
      this.response.GetType().GetMethod("BinaryWrite", new System.Type[] {typeof(byte[])}).Invoke(this.response, new object[] {data});
    }
  }
  public override void Flush() {
    if (this.response != null) {
      this.response.GetType().GetMethod("Flush").Invoke(this.response, null);
    }
  }


  public override void End() {
    if (this.response != null) {
      this.response.GetType().GetMethod("End").Invoke(this.response, null);
    }
  }
  public override void Write(string text) {
    if (this.response != null) {
      this.response.GetType().GetMethod("Write", new System.Type[] {typeof(string)}).Invoke(this.response, new object[] {text});
    }
  }
  public override void Close() {
    if (this.response != null) {
      this.response.GetType().GetMethod("Close").Invoke(this.response, null);
    }
  }
}
}
namespace alviVia{
internal class ContextHolder {
  private object context = null;
  public ContextHolder(object context) {
    this.context = context;
  }
}
}
namespace alviVia{
/// <summary>
/// Takes a one-time snapshot of the ASP.NET Core request by reflection: headers, host and body.
/// Header values are converted with ToString, so a header with several values becomes one
/// comma-joined string.
/// </summary>
internal class CoreRequest {
  private HostValue host;


  private object request=null;
  private Dictionary<string, string> headers=new Dictionary<string, string>();
  private Stream body=null;
  public CoreRequest(object request){
    this.request=request;
    if(this.request!=null) {
      System.Collections.IEnumerable headerList;
      headerList=this.request.GetType().GetProperty("Headers").GetValue(this.request, null) as System.Collections.IEnumerable;
      if (headerList != null) {
        this.headers.Clear();
        foreach (object header in headerList) {
          string key;
          key=header.GetType().GetProperty("Key").GetValue(header, null) as string;
          string value;
          value=header.GetType().GetProperty("Value").GetValue(header, null).ToString();
          this.headers.Add(key, value);
        }
      }
      object hostObject;
      hostObject=this.request.GetType().GetProperty("Host").GetValue(this.request, null);
      // Reads the Host property of the request's HostString, which does not include the port.
      this.host=new CoreRequest.HostValue(hostObject.GetType().GetProperty("Host").GetValue(hostObject, null) as string);
      this.body = this.request.GetType().GetProperty("Body").GetValue(this.request, null) as Stream;
    }
  }
  public IDictionary<string, string> GetHeaders() {
    return this.headers;
  }
  public HostValue GetHost() {
    return this.host;
  }
  /// <summary>
  /// Immutable wrapper for the host name read at construction.
  /// </summary>
  public sealed class HostValue {
    private string value="";
    public HostValue(string value) {
      this.value=value;
    }
    public string GetValue() {
      return this.value;
    }
  }


  internal Stream GetBody() {
    return this.body;
  }
}
}
