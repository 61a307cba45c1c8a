/*
 * Holds the fields of a service header and turns them into XML text and back, in two layouts
 * picked by the value of g(). When g() is 1 the layout is ActivityControl/Manifest, with
 * attachments, quality-of-service entries and a known or unknown initiating partner. When g() is 0
 * the layout is ProcessIdentity/ServiceRoute/TransactionControl, with partner and performance
 * details. The constructor resets most fields through t(), callers fill values with the setters,
 * Jb() renders them, and JA() reads a parsed header back into the same fields.
 * writtenAttachmentCount links Jb(), ReadVersion2Header() and JU(), so a change to the attachment
 * list after the last write or read sets base.I.
 */
using System;
using ns220R;

namespace alviVia {
internal sealed class Btz : BtY {

  /// <summary>
  /// Each text value has its own edM created here and never replaced, because the setters pass the
  /// field object to j() and the readers pass it to X() or u() as the target.
  /// </summary>
  private edM instanceId = new edM();
  private edM activityId = new edM();
  private edM language = new edM();
  private edM fromRole = new edM();
  private edM fromService = new edM();
  /// <summary>
  /// Chooses whether an inResponseTo block (layout 0) or an inReplyTo block (layout 1) is written,
  /// and is set by the readers from whether that block is found.
  /// </summary>
  private bool isResponse = false;
  private edM requestActionCode = new edM();
  private edM requestMessageStandard = new edM();
  private edM requestStandardVersion = new edM();
  private edM requestInstanceId = new edM();
  private edM toRole = new edM();
  private edM toService = new edM();
  /// <summary>
  /// Holds Btf items; only the layout-1 manifest writes or reads them, and ix() hands out this same
  /// list object.
  /// </summary>
  private Bha attachments = new Bha();
  /// <summary>
  /// Attachment count at the last Jb() or layout-1 read; JU() compares it with the current list
  /// size.
  /// </summary>
  private int writtenAttachmentCount = 0;
  /// <summary>
  /// isAction and isSignal are meant to be opposites: fT and fd always set both, while the readers
  /// set each from what they find and throw if both are true.
  /// </summary>
  private bool isAction = false;
  private edM actionCode = new edM();
  private edM actionMessageStandard = new edM();
  private edM actionVersion = new edM();
  private bool isSignal = false;
  private edM signalCode = new edM();
  private edM signalVersion = new edM();
  /// <summary>
  /// 0 writes GlobalUsageCode "Test" and 1 writes "Production"; any other value writes no
  /// GlobalUsageCode element.
  /// </summary>
  private int usageCode = 0;
  private edM payloadBindingId = new edM();
  private edM pipCode = new edM();
  private edM pipInstanceId = new edM();
  private edM pipVersion = new edM();
  private edM processCode = new edM();
  private Bha qualityOfService = new Bha();
  private edM partnerDomain = new edM();
  private edM initiatingPartnerId = new edM();
  private edM partnerLocationId = new edM();
  /// <summary>
  /// Selects the KnownInitiatingPartner or UnknownInitiatingPartner element name; partnerUrl is
  /// written only when this is false.
  /// </summary>
  private bool knownInitiatingPartner = true;
  /// <summary>
  /// The three attachment* fields are set only through E() and are used only by ReadVersion2Header
  /// to match manifest entries to existing parts.
  /// </summary>
  private ResponseBody attachmentSource = null;
  private int attachmentStartIndex = 0;
  private string attachmentContext = "";
  /// <summary>
  /// When false, Jb() writes neither the XML declaration nor the DOCTYPE line; only fm() changes it
  /// and t() leaves it alone.
  /// </summary>
  private bool writeXmlDeclaration = true;
  private edM partnerUrl = new edM();
  private edM fromPartnerId = new edM();
  private edM fromPartnerClass = new edM();
  private edM toPartnerId = new edM();
  private edM toPartnerClass = new edM();
  private edM transactionCode = new edM();
  private edM transactionInstanceId = new edM();
  private edM timeToAcknowledgeAcceptance = new edM();
  private edM timeToAcknowledgeReceipt = new edM();
  private edM timeToPerform = new edM();



  /// <summary>
  /// Passes "Service" to the BtY base, then runs t() so every field t() covers starts at its
  /// default.
  /// </summary>
  public Btz(object owner) : base(owner, "Service") {
    this.t();
  }
  
  /// <summary>
  /// Resets fields through their public setters and empties both lists. t() leaves language,
  /// writeXmlDeclaration, the three time durations, writtenAttachmentCount and the attachment
  /// source untouched. An ewr thrown by any setter is swallowed and the remaining resets are
  /// skipped, but base.dc() still runs in finally.
  /// </summary>
  protected internal void t() {
    try {
      fc("");
      fA("");
      fW("");
      fQ(false);
      this.fK("");
      fI("");
      fy("");
      this.fe("");
      fl("");
      this.fN("");
      attachments.Clear();

      // fT(false) sets isSignal true and isAction false; the fd(false) call further down reverses
      // that.
      fT(false);
      fO("");
      this.fv("");
      fU("");

      // Runs after fT(false), so the final state is action: fd(false) sets isAction = true and
      // then isSignal = !true = false.
      this.fd(false);
      fG("");
      this.fr("");

      fZ("");
      // fx also sets I = true, so a reset always leaves that flag raised.
      this.fx(0);
      this.ff("");
      this.fJ("");
      fp("");
      this.fh("");
      qualityOfService.Clear();

      // partnerDomain defaults to "DUNS" rather than empty; ReadVersion2Header uses the same
      // default when no domain element is present.
      Jc("DUNS");
      Jb("");
      JA("");
      JW("");

      // Resets to the known-partner form, matching the field initializer.
      Js(true);
      fs("");
      JQ("");
      this.JK("");
      JI("");
      Jy("");
      Jl("");
      this.Je("");
    }
    catch (ewr) {}
    finally {
      base.dc();
    }
  }

  protected internal override void JU() {
    if (this.attachments.Count != writtenAttachmentCount) {
      base.I = true;
    }
  }

  /// <summary>
  /// Must be called before JA() for layout-1 attachments to be taken from source.fd() starting at
  /// startIndex. Without it, ReadVersion2Header builds new Btf objects instead.
  /// </summary>
  public void E(ResponseBody source, int startIndex, string context) {
    attachmentSource = source;
    attachmentStartIndex = startIndex;
    attachmentContext = context;
  }

  /// <summary>
  /// Builds the whole header in a fresh edM and returns its j() text. ServiceHeader is paired at
  /// depth 0 and ProcessControl at depth 1. If g() is neither 0 nor 1, no DOCTYPE is written and
  /// ProcessControl has no content.
  /// </summary>
  protected internal override string Jb() {
    edM output = new edM();

    if (writeXmlDeclaration) {
      output.M("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");

      // The DOCTYPE line follows the same g() test as the body, so the declared DTD matches the
      // layout written below.
      if (this.g() == 1) {
        output.M("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
      }
      else if (this.g() == 0) {
        output.M("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
      }
    }

    P(output, "ServiceHeader", 0, true);

    this.P(output, "ProcessControl", 1, true);
    if (this.g() == 1) WriteVersion2Header(output);
    else if (this.g() == 0) WriteVersion1Header(output);
    this.Y(output, "ProcessControl", 1);

    Y(output, "ServiceHeader", 0);

    return output.j();
  }

  /// <summary>
  /// Writes layout 0, tracking depth in level, which starts at 2 under ProcessControl. Each P uses
  /// level++ (current value, then increment) and each Y uses level = level-1 (decrement, then use),
  /// so a pair shares one depth. Example: ProcessIdentity is paired at 2 and its children sit at 3.
  /// </summary>
  private void WriteVersion1Header(edM output) {
    int level = 2;

    P(output, "ProcessIdentity", level++, true);
    this.u(output, "GlobalProcessCode", this.processCode, level);
    this.u(output, "GlobalProcessIndicatorCode", this.pipCode, level);
    S(output, "initiatingPartner", "GlobalBusinessIdentifier", this.initiatingPartnerId, level);
    this.u(output, "InstanceIdentifier", this.pipInstanceId, level);
    this.u(output, "VersionIdentifier", this.pipVersion, level);
    Y(output, "ProcessIdentity", level = level-1);

    P(output, "ServiceRoute", level++, true);
    P(output, "fromService", level++, true);
    S(output, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.fromService, level);
    Y(output, "fromService", level = level-1);
    P(output, "toService", level++, true);
    S(output, "BusinessServiceDescription", "GlobalBusinessServiceCode", this.toService, level);
    Y(output, "toService", level = level-1);
    Y(output, "ServiceRoute", level = level-1);

    P(output, "TransactionControl", level++, true);
    // AttemptCount is always written as the literal "1"; no field holds it.
    this.t(output, "AttemptCount", "1", level);
    P(output, "PartnerRoleRoute", level++, true);
    P(output, "fromRole", level++, true);
    S(output, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRole, level);
    Y(output, "fromRole", level = level-1);
    P(output, "toRole", level++, true);
    S(output, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRole, level);
    Y(output, "toRole", level = level-1);
    Y(output, "PartnerRoleRoute", level = level-1);
    P(output, "TransactionIdentity", level++, true);
    this.u(output, "GlobalTransactionCode", this.transactionCode, level);
    this.u(output, "InstanceIdentifier", transactionInstanceId, level);
    Y(output, "TransactionIdentity", level = level-1);
    // ActionControl or SignalControl is opened here but paired only near the end, so inResponseTo,
    // PartnerRoute and PerformanceControlRequest nest inside it. If neither flag is set, none of
    // these wrappers appear and level stays one lower.
    if (isAction) {
      P(output, "ActionControl", level++, true);
      P(output, "ActionIdentity", level++, true);
      this.u(output, "GlobalBusinessActionCode", actionCode, level);
      this.u(output, "InstanceIdentifier", this.instanceId, level);
      if (this.actionVersion.n() > 0) this.u(output, "VersionIdentifier", actionVersion, level);
      Y(output, "ActionIdentity", level = level-1);
      // GlobalDocumentFunctionCode follows isResponse, not isAction: true gives "Response",
      // otherwise "Request".
      this.t(output, "GlobalDocumentFunctionCode", isResponse == true ? "Response" : "Request", level);
    }
    else if (isSignal) {
      P(output, "SignalControl", level++, true);
    }

    // inResponseTo carries the request's action code, instance id and, when
    // requestStandardVersion.n() is positive, its version.
    if (isResponse) {
      P(output, "inResponseTo", level++, true);
      P(output, "ActionIdentity", level++, true);
      this.u(output, "GlobalBusinessActionCode", this.requestActionCode, level);
      this.u(output, "InstanceIdentifier", this.requestInstanceId, level);
      if (this.requestStandardVersion.n() > 0) this.u(output, "VersionIdentifier", this.requestStandardVersion, level);
      Y(output, "ActionIdentity", level = level-1);
      Y(output, "inResponseTo", level = level-1);
    }
    // For a signal, instanceId goes directly under SignalControl; for an action it sits inside
    // ActionIdentity above.
    if (isSignal) this.u(output, "InstanceIdentifier", instanceId, level);
    P(output, "PartnerRoute", level++, true);
    P(output, "fromPartner", level++, true);
    P(output, "PartnerDescription", level++, true);
    S(output, "BusinessDescription", "GlobalBusinessIdentifier", this.fromPartnerId, level);
    this.u(output, "GlobalPartnerClassificationCode", this.fromPartnerClass, level);
    Y(output, "PartnerDescription", level = level-1);
    Y(output, "fromPartner", level = level-1);
    P(output, "toPartner", level++, true);
    P(output, "PartnerDescription", level++, true);
    S(output, "BusinessDescription", "GlobalBusinessIdentifier", this.toPartnerId, level);
    this.u(output, "GlobalPartnerClassificationCode", this.toPartnerClass, level);
    Y(output, "PartnerDescription", level = level-1);
    Y(output, "toPartner", level = level-1);
    Y(output, "PartnerRoute", level = level-1);

    // The PerformanceControlRequest wrapper appears only when n() of at least one duration is
    // positive, and each child is written only when its own n() is positive.
    if (timeToAcknowledgeAcceptance.n() > 0 || timeToAcknowledgeReceipt.n() > 0 || timeToPerform.n() > 0) {
      P(output, "PerformanceControlRequest", level++, true);
      if (timeToAcknowledgeAcceptance.n() > 0) S(output, "timeToAcknowledgeAcceptance", "TimeDuration", timeToAcknowledgeAcceptance, level);
      if (timeToAcknowledgeReceipt.n() > 0) S(output, "timeToAcknowledgeReceipt", "TimeDuration", timeToAcknowledgeReceipt, level);
      if (timeToPerform.n() > 0) S(output, "timeToPerform", "TimeDuration", timeToPerform, level);
      Y(output, "PerformanceControlRequest", level = level-1);
    }

    // SignalIdentity is written only now, after PartnerRoute, so in layout 0 it follows the route
    // inside SignalControl.
    if (isAction) {
      Y(output, "ActionControl", level = level-1);
    }
    else if (isSignal) {
      P(output, "SignalIdentity", level++, true);
      this.u(output, "GlobalBusinessSignalCode", signalCode, level);
      this.u(output, "VersionIdentifier", signalVersion, level);
      Y(output, "SignalIdentity", level = level-1);
      Y(output, "SignalControl", level = level-1);
    }
    
    Y(output, "TransactionControl", level = level-1);
  }

  /// <summary>
  /// Writes layout 1 with fixed depth numbers rather than a counter. value is one scratch edM,
  /// reset with E() before each reuse.
  /// </summary>
  private void WriteVersion2Header(edM output) {
    edM value = new edM();

    this.P(output, "ActivityControl", 2, true);
    this.u(output, "BusinessActivityIdentifier", activityId, 3);


    this.P(output, "MessageControl", 3, true);
    this.S(output, "fromRole", "GlobalPartnerRoleClassificationCode", fromRole, 4);
    this.S(output, "fromService", "GlobalBusinessServiceCode", fromService, 4);

    if (this.isResponse) {
      this.P(output, "inReplyTo", 4, true);
      this.P(output, "ActionControl", 5, true);
      this.P(output, "ActionIdentity", 6, true);
      this.u(output, "GlobalBusinessActionCode", requestActionCode, 7);
      // The optional FreeFormText elements pass language.j() to L as an extra argument; language
      // is set only through fb().
      if (requestMessageStandard.n() > 0) this.L(output, "messageStandard", "FreeFormText", language.j(), requestMessageStandard, 7);
      if (requestStandardVersion.n() > 0) this.S(output, "standardVersion", "VersionIdentifier", requestStandardVersion, 7);
      this.Y(output, "ActionIdentity", 6);
      this.S(output, "messageTrackingID", "InstanceIdentifier", requestInstanceId, 6);
      this.Y(output, "ActionControl", 5);
      this.Y(output, "inReplyTo", 4);
    }

    this.P(output, "Manifest", 4, true);
    // Each list item is cast to Btf, so the list must hold only Btf objects. description is
    // written only when value.n() is positive.
    for (int index=0; index < attachments.Count; ++index) {
      Btf attachment = (Btf) attachments[index];
      this.P(output, "Attachment", 5, true);
      value.E(attachment.g());
      if (value.n() > 0) this.L(output, "description", "FreeFormText", language.j(), value, 6);
      value.E(attachment.R());
      this.u(output, "GlobalMimeTypeQualifierCode", value, 6);
      value.E(attachment.j());
      // When value.aS("cid:") is false the URI is rebuilt as "cid:" followed by attachment.j().
      // Example: "part1" is written as "cid:part1".
      if (!value.aS("cid:")) {
        value.E("cid:");
        value.M(attachment.j());
      }
      this.u(output, "UniversalResourceIdentifier", value, 6);
      this.Y(output, "Attachment", 5);
    }
    writtenAttachmentCount = attachments.Count;
    value.E("");
    value.S(writtenAttachmentCount);
    this.S(output, "numberOfAttachments", "CountableAmount", value, 5);

    this.P(output, "ServiceContentControl", 5, true);
    if (isAction) {
      this.P(output, "ActionIdentity", 6, true);
      this.u(output, "GlobalBusinessActionCode", actionCode, 7);
      if (actionMessageStandard.n() > 0) this.L(output, "messageStandard", "FreeFormText", language.j(), actionMessageStandard, 7);
      if (actionVersion.n() > 0) this.S(output, "standardVersion", "VersionIdentifier", actionVersion, 7);
      this.Y(output, "ActionIdentity", 6);
    }
    else if (isSignal) {
      this.P(output, "SignalIdentity", 6, true);
      this.u(output, "GlobalBusinessSignalCode", this.signalCode, 7);
      this.u(output, "VersionIdentifier", this.signalVersion, 7);
      this.Y(output, "SignalIdentity", 6);
    }
    this.Y(output, "ServiceContentControl", 5);
    this.Y(output, "Manifest", 4);

    this.S(output, "toRole", "GlobalPartnerRoleClassificationCode", toRole, 4);
    this.S(output, "toService", "GlobalBusinessServiceCode", toService, 4);
    this.Y(output, "MessageControl", 3);
    this.Y(output, "ActivityControl", 2);

    // Only 0 and 1 produce an element; fx can store any int, and other values leave
    // GlobalUsageCode out of the output.
    switch (usageCode) {
    case 0:
      this.t(output, "GlobalUsageCode", "Test", 2);
      break;
    case 1:
      this.t(output, "GlobalUsageCode", "Production", 2);
      break;
    }

    if (payloadBindingId.n() > 0) this.S(output, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", payloadBindingId, 2);
    this.S(output, "pipCode", "GlobalProcessIndicatorCode", pipCode, 2);
    this.S(output, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
    this.S(output, "pipVersion", "VersionIdentifier", pipVersion, 2);

    // The wrapper is skipped for an empty list. Each item is cast to BtS, with B() written as the
    // classification code and o() as the value.
    if (qualityOfService.Count > 0) {
      P(output, "QualityOfServiceSpecification", 2, true);
      for (int index=0; index < this.qualityOfService.Count; ++index) {
        BtS element = (BtS) qualityOfService[index];
        P(output, "QualityOfServiceElement", 3, true);
        t(output, "QualityOfServiceClassificationCode", element.B(), 4);
        this.t(output, "Value", element.o(), 4);
        Y(output, "QualityOfServiceElement", 3);
      }
      Y(output, "QualityOfServiceSpecification", 2);
    }

    // The same conditional picks the name at both ends, so the pair always matches. domain and
    // locationID are optional, and UniformResourceLocator is added only for an unknown partner.
    this.P(output, this.knownInitiatingPartner == true ? "KnownInitiatingPartner" : "UnknownInitiatingPartner", 2, true);
    P(output, "PartnerIdentification", 3, true);
    if (partnerDomain.n() > 0) this.L(output, "domain", "FreeFormText", language.j(), partnerDomain, 4);
    this.u(output, "GlobalBusinessIdentifier", initiatingPartnerId, 4);
    if (partnerLocationId.n() > 0) this.S(output, "locationID", "Value", partnerLocationId, 4);
    if (!this.knownInitiatingPartner) this.u(output, "UniformResourceLocator", partnerUrl, 4);

    Y(output, "PartnerIdentification", 3);
    this.Y(output, (this.knownInitiatingPartner == true ? "KnownInitiatingPartner" : "UnknownInitiatingPartner"), 2);
  }
    
  /// <summary>
  /// Reads into the fields using the same g() test as Jb(); any other value reads nothing and
  /// leaves the fields as they were.
  /// </summary>
  protected internal override void JA() {
    if (this.g() == 1) ReadVersion2Header();
    else if (this.g() == 0) ReadVersion1Header();
  }

  /// <summary>
  /// Reads layout 0. In each X call the third argument has one ".." per segment of the second; for
  /// example, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode" pairs with
  /// "../../..".
  /// </summary>
  private void ReadVersion1Header() {
    this.i("/ServiceHeader/ProcessControl/ProcessIdentity", true);
    this.X(this.processCode, "GlobalProcessCode", "..", true);
    this.X(this.pipCode, "GlobalProcessIndicatorCode", "..", true);
    this.X(this.pipInstanceId, "InstanceIdentifier", "..", true);
    this.X(this.pipVersion, "VersionIdentifier", "..", true);
    this.X(this.initiatingPartnerId, "initiatingPartner/GlobalBusinessIdentifier", "../..", true);

    this.i("../ServiceRoute", true);
    this.X(this.fromService, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);
    this.X(this.toService, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..", true);

    this.i("../TransactionControl/PartnerRoleRoute", true);
    this.X(this.fromRole, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);
    this.X(this.toRole, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..", true);

    this.i("../TransactionIdentity", true);
    this.X(this.transactionCode, "GlobalTransactionCode", "..", true);
    this.X(transactionInstanceId, "InstanceIdentifier", "..", true);
    this.i("..", true);

    bool found;
    // isAction is whatever i("ActionControl", false) returns.
    isAction = found = this.i("ActionControl", false);
    if (found) {
      this.i("ActionIdentity", true);
      this.X(this.actionCode, "GlobalBusinessActionCode", "..", true);
      this.X(this.instanceId, "InstanceIdentifier", "..", true);
      if (Gx("VersionIdentifier")) this.X(this.actionVersion, "VersionIdentifier", "..", false);
      this.i("../..", true);
    }

    // SignalControl is looked up with !isAction as its second argument, so that argument is true
    // only when no ActionControl was found.
    isSignal = found = this.i("SignalControl", !isAction);
    if (found) {
      this.i("SignalIdentity", true);
      this.X(signalCode, "GlobalBusinessSignalCode", "..", true);
      this.X(signalVersion, "VersionIdentifier", "..", true);
      this.X(instanceId, "../InstanceIdentifier", "..", true);
      this.i("..", true);
    }

    // Both blocks present fails with error 3008.
    if (isAction && isSignal) {
      throw new ewr(3008, "Cannot specify both a signal and an action.");
    }

    // The chosen control element is looked up again before PartnerRoute, matching the writer,
    // which nests PartnerRoute inside it.
    if (isAction) i("ActionControl", true);
    else if (isSignal) i("SignalControl", true);

    this.i("PartnerRoute", true);
    this.X(fromPartnerId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
    this.X(fromPartnerClass, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);
    this.X(toPartnerId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..", true);
    this.X(this.toPartnerClass, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..", true);

    // isResponse comes from the inResponseTo lookup, which passes isSignal as its second argument;
    // only the action code and instance id are read from it.
    isResponse = found = this.i("../inResponseTo/ActionIdentity", isSignal);
    if (found) {
      this.X(this.requestActionCode, "GlobalBusinessActionCode", "..", true);
      this.X(requestInstanceId, "InstanceIdentifier", "..", true);
    }
    
  }
  
  /// <summary>
  /// Reads layout 1 in the same element order Jb() writes it: ActivityControl, MessageControl,
  /// optional inReplyTo, Manifest, ServiceContentControl, then the roles and services.
  /// </summary>
  private void ReadVersion2Header() {
    this.i("/ServiceHeader/ProcessControl/ActivityControl", true);
    this.X(activityId, "BusinessActivityIdentifier", "..", true);

    this.i("MessageControl", true);
    this.X(fromRole, "fromRole/GlobalPartnerRoleClassificationCode", "../..", true);
    this.X(fromService, "fromService/GlobalBusinessServiceCode", "../..", true);
    bool found;

    // isResponse is set from whether inReplyTo/ActionControl is found; messageTrackingID is read
    // even when ActionIdentity is absent.
    isResponse = found = this.i("inReplyTo/ActionControl", false);
    if (found) {
      if (this.i("ActionIdentity", false)) {
        this.X(requestActionCode, "GlobalBusinessActionCode", "..", true);
        if (this.i("messageStandard", false)) this.X(requestMessageStandard, "FreeFormText", "../..", true);
        if (this.i("standardVersion", false)) this.X(requestStandardVersion, "VersionIdentifier", "../..", true);
        this.Gz("..");
      }

      this.X(requestInstanceId, "messageTrackingID/InstanceIdentifier", "../../../..", true);
    }
    
    this.i("Manifest", true);
    edM countText; int count; edM usage; 
    
    // Attachments are fetched by position, with n = attachments.Count + 1, and each pass adds
    // exactly one item or throws, so n advances. The list is not cleared here, so items already
    // present shift the starting position; t() is what empties it.
    while (this.i("Attachment[" + (attachments.Count + 1).ToString() + "]", false)) {
      edM description, mimeType, uri;
      description = new edM(); mimeType = new edM(); uri = new edM();
      if (this.i("description", false))
        this.X(description, "FreeFormText", "../..", true);
      this.X(mimeType, "GlobalMimeTypeQualifierCode", "..", true);
      this.X(uri, "UniversalResourceIdentifier", "../..", true);

      uri.aN(4);
      Btf attachment = null;
      // With a source from E(), the parts of attachmentSource.fd() are scanned from
      // attachmentStartIndex, and the first one where uri.aW(contentId) is true is used.
      // attachmentStartIndex is not advanced, so every entry searches from the same start.
      if (attachmentSource != null) {
        Bha parts = attachmentSource.fd();
        bool matched = false;
        for (int partIndex=attachmentStartIndex; partIndex < parts.Count && !matched; ++partIndex) {
          attachment = (Btf) parts[ partIndex];
          string contentId = attachment.a();
          if (contentId.StartsWith("<", StringComparison.Ordinal)) contentId = ewa.UM(contentId, 1);
          if (contentId.EndsWith(">", StringComparison.Ordinal)) contentId = ewa.Bl(contentId, 0, contentId.Length-1);
          matched = uri.aW(contentId);
        }

        // No part matching fails with error 3006. A matched part is then given attachmentContext
        // through i().
        if (matched == false) {
          string message = "Cannot find attachment with matching content id.";
          throw new ewr(3006, message);
        }

        attachment.i(attachmentContext);
      }
      else {
        // Without a source, a new Btf is created holding only the mime type; the URI and
        // description are set for both kinds below.
        attachment = new Btf();
        attachment.k(mimeType.j());
      }
      attachment.B(uri.j());
      attachment.w(description.j());
      attachments.Add(attachment);
    }

    // The declared count from V() must equal the number of entries just read, otherwise error
    // 3008. Storing it in writtenAttachmentCount keeps JU() quiet right after the read.
    countText = new edM();
    this.X(countText, "numberOfAttachments/CountableAmount", "../..", true);
    count = countText.V();
    if (count != this.attachments.Count) {
      throw new ewr(3008, "Invalid number of attachments.");
    }
    writtenAttachmentCount = count;

    this.i("ServiceContentControl", true);
    // Same action/signal rule as layout 0: SignalIdentity is looked up with true only when no
    // ActionIdentity was found, and having both throws 3008.
    isAction = found = this.i("ActionIdentity", false);
    if (found) {
      this.X(this.actionCode, "GlobalBusinessActionCode", "..", true);
      if (this.i("messageStandard", false)) this.X(this.actionMessageStandard, "FreeFormText", "../..", true);
      if (this.i("standardVersion", false)) this.X(this.actionVersion, "VersionIdentifier", "../..", true);
      this.i("..", true);
    }

    isSignal = found = this.i("SignalIdentity", !isAction);
    if (found) {
      this.X(this.signalCode, "GlobalBusinessSignalCode", "..", true);
      this.X(this.signalVersion, "VersionIdentifier", "../..", true);
    }

    if (isAction && isSignal) {
      throw new ewr(3008, "Cannot specify both a signal and an action.");
    }

    this.X(toRole, "../../toRole/GlobalPartnerRoleClassificationCode", "../..", true);
    this.X(toService, "toService/GlobalBusinessServiceCode", "../..", true);

    // Only values matching "test" or "production" through aT are accepted, giving usageCode 0 or
    // 1; anything else throws 3008.
    usage = new edM();
    this.X(usage, "../../GlobalUsageCode", "..", true);
    if (usage.aT("test")) {
      this.usageCode = 0;
    }
    else if (usage.aT("production")) {
      this.usageCode = 1;
    }
    else {
      throw new ewr(3008, "Unknown value for GlobalUsageCode.");
    }

    if (this.i("partnerDefinedPIPPayloadBindingId", false)) this.X(this.payloadBindingId, "ProprietaryReferenceIdentifier", "../..", true);
    this.u(pipCode, "pipCode/GlobalProcessIndicatorCode", true);
    this.u(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
    this.X(pipVersion, "../../pipVersion/VersionIdentifier", "../..", true);

    // The quality-of-service list is cleared only when the specification element is present, so
    // without it any earlier entries stay. Entries are fetched by position the same way as
    // attachments.
    if (this.i("QualityOfServiceSpecification", false)) {
      qualityOfService.Clear();
      while (this.i("QualityOfServiceElement[" + (qualityOfService.Count + 1).ToString() + "]", false)) {
        edM code, value; code = new edM(); value = new edM();
        u(code, "QualityOfServiceClassificationCode", true);
        X(value, "../Value", "../..", true);
        qualityOfService.Add(new BtS(code.j(), value.j()));
      }
      i("..", true);
    }

    // If KnownInitiatingPartner is missing, UnknownInitiatingPartner is looked up with true; if
    // Known is present, also finding Unknown throws 3008.
    this.knownInitiatingPartner = this.i("KnownInitiatingPartner", false);
    if (!this.knownInitiatingPartner) this.i("UnknownInitiatingPartner", true);
    else if (this.knownInitiatingPartner && this.i("../UnknownInitiatingPartner", false)) {
      throw new ewr(3008, "Cannot specify both known and unkwnon partner.");
    }
    this.i("PartnerIdentification", true);
    if (this.knownInitiatingPartner) {
      // A missing domain element sets partnerDomain back to "DUNS" instead of leaving the old
      // value.
      if (this.i("domain", false)) this.X(partnerDomain, "FreeFormText/", "../..", true);
      else partnerDomain.E("DUNS");
      this.X(initiatingPartnerId, "GlobalBusinessIdentifier", "..", true);
      if (this.i("locationID", false)) this.X(partnerLocationId, "Value/", "../..", true);
    }
    else {
      // For an unknown partner only the URL is read; initiatingPartnerId, partnerDomain and
      // partnerLocationId keep whatever they held before.
      this.u(partnerUrl, "UniformResourceLocator", true);
    }
    this.i("..", true);
  }

  
  /// <summary>
  /// Text getters return j() of the matching field. ia() and ix() return the live list objects, so
  /// changes made through them reach the next Jb().
  /// </summary>
  public string V() { return instanceId.j(); }
  public string F() { return activityId.j(); }
  public string H() { return language.j(); }
  public string D() { return fromRole.j(); }
  public string M() { return fromService.j(); }
  public bool S() { return isResponse; }
  public string a() { return requestActionCode.j(); }
  public string k() { return requestMessageStandard.j(); }
  public string w() { return requestStandardVersion.j(); }
  public string j() { return requestInstanceId.j(); }
  public string u() { return toRole.j(); }
  public string z() { return toService.j(); }
  public bool it() { return isAction; }
  public string ii() { return actionCode.j(); }
  public string iB() { return actionMessageStandard.j(); }
  public string ic() { return actionVersion.j(); }
  public bool iV() { return isSignal; }
  public string iF() { return signalCode.j(); }
  public string iH() { return signalVersion.j(); }
  public int iN() { return usageCode; }
  public string iD() { return payloadBindingId.j(); }
  public string iM() { return pipCode.j(); }
  public string ie() { return pipInstanceId.j(); }
  public string il() { return pipVersion.j(); }
  public string iS() { return processCode.j(); }
  public Bha ia() { return qualityOfService; }
  public bool iy() { return knownInitiatingPartner; }
  public string iO() { return initiatingPartnerId.j(); }
  public string ir() { return partnerLocationId.j(); }
  public string ip() { return partnerUrl.j(); }
  public Bha ix() { return attachments; }
  public string iG() { return fromPartnerId.j(); }
  public string ik() { return fromPartnerClass.j(); }
  public string iw() { return toPartnerId.j(); }
  public string ij() { return toPartnerClass.j(); }
  public string iQ() { return transactionCode.j(); }
  public string iu() { return transactionInstanceId.j(); }
  public string iz() { return timeToAcknowledgeAcceptance.j(); }
  public string Bt() { return timeToAcknowledgeReceipt.j(); }
  public string Bi() { return timeToPerform.j(); }



  public void fs(string value) { j(instanceId, value); }
  public void fc(string value) { j(activityId, value); }
  public void fb(string value) { j(language, value); }
  public void fA(string value) { j(fromRole, value); }
  public void fW(string value) { j(fromService, value); }
  public void fQ(bool value) { isResponse = value; }
  public void fK(string value) { j(this.requestActionCode, value); }
  public void fI(string value) { j(this.requestMessageStandard, value); }
  public void fy(string value) { j(this.requestStandardVersion, value); }
  public void fe(string value) { j(this.requestInstanceId, value); }
  public void fl(string value) { j(this.toRole, value); }
  public void fN(string value) { j(this.toService, value); }
  public void fm(bool value) { this.writeXmlDeclaration = value; }
  /// <summary>
  /// Keeps the flags opposite: fT(true) sets isSignal = false, then isAction = !false = true.
  /// </summary>
  public void fT(bool value) { isAction = !(isSignal = !value); }
  public void fO(string value) { j(this.actionCode, value); }
  public void fv(string value) { j(this.actionMessageStandard, value); }
  public void fU(string value) { j(this.actionVersion, value); }
  /// <summary>
  /// Mirror of fT: fd(true) sets isAction = false, then isSignal = !false = true.
  /// </summary>
  public void fd(bool value) { isSignal = !(isAction = !value); } 
  public void fG(string value) { j(this.signalCode, value); }
  public void fr(string value) { j(this.signalVersion, value); }
  public void fx(int value) { usageCode = value; I = true;}
  public void ff(string value) { j(this.payloadBindingId, value); }
  public void fJ(string value) { j(this.pipCode, value); }
  public void fp(string value) { j(this.pipInstanceId, value); }
  public void fh(string value) { j(this.pipVersion, value); }
  public void fZ(string value) { j(this.processCode, value); }
  public void Js(bool value) { knownInitiatingPartner = value; }
  public void Jc(string value) { j(partnerDomain, value); }
  public void Jb(string value) { j(this.initiatingPartnerId, value); }
  public void JA(string value) { j(this.partnerLocationId, value); }
  public void JW(string value) { j(this.partnerUrl, value); }
  public void JQ(string value) { j(this.fromPartnerId, value); }
  public void JK(string value) { j(this.fromPartnerClass, value); }
  public void JI(string value) { j(this.toPartnerId, value); }
  public void Jy(string value) { j(this.toPartnerClass, value); }
  public void Je(string value) { j(transactionCode, value); }
  public void Jl(string value) { j(transactionInstanceId, value); }
  public void JN(string value) { j(timeToAcknowledgeAcceptance, value); }
  public void Jm(string value) { j(timeToAcknowledgeReceipt, value); }
  public void JT(string value) { j(timeToPerform, value); }


}
}
