/*
 * Holds the fields of a service header and turns them into XML and back, in one of two layouts
 * chosen by the base class's L() value (1 or 0). The constructor runs S(), which resets most
 * fields to their defaults; the many small getters and setters then read or change single fields.
 * yl() writes the header: an optional prolog whose DOCTYPE matches the layout, then ServiceHeader
 * and ProcessControl, with WriteHeaderV11 or WriteHeaderV20 filling the body. yN() reads a header
 * back through ReadHeaderV11 or ReadHeaderV20, which move the base class's current position with
 * relative paths. B() must be called before reading if attachments are to be matched against the
 * parts of a message.
 */
using System;
using System.Xml.Serialization;

namespace alviVia
{
	/// <summary>
	/// The base class receives the constructor argument and the name "Service"; isAction and
	/// isSignal are kept opposite by the setters E and HM, and attachmentCount records the
	/// attachment total last written or read so that eb can notice later list changes.
	/// </summary>
	internal sealed class JMo : JMS
	{
		private JoP actionInstanceId = new JoP();
		private JoP businessActivityId = new JoP();
		private JoP freeFormTextLanguage = new JoP();
		private JoP fromRole = new JoP();
		private JoP fromService = new JoP();
		/// <summary>
		/// Decides whether an inReplyTo or inResponseTo block is written, and is set by the readers
		/// from whether that block exists.
		/// </summary>
		private bool isResponse = false;
		private JoP inReplyToActionCode = new JoP();
		private JoP inReplyToMessageStandard = new JoP();
		private JoP inReplyToStandardVersion = new JoP();
		private JoP inReplyToInstanceId = new JoP();
		private JoP toRole = new JoP();
		private JoP toService = new JoP();
		/// <summary>
		/// Items are cast to JMh wherever they are read; the reader appends to this list and the
		/// writer lists every item in the Manifest.
		/// </summary>
		private Joi attachments = new Joi();
		/// <summary>
		/// Compared with attachments.Count in eb; both WriteHeaderV11 and ReadHeaderV11 bring it up
		/// to date.
		/// </summary>
		private int attachmentCount = 0;
		private bool isAction = false;
		private JoP actionCode = new JoP();
		private JoP actionMessageStandard = new JoP();
		private JoP actionStandardVersion = new JoP();
		private bool isSignal = false;
		private JoP signalCode = new JoP();
		private JoP signalVersion = new JoP();
		/// <summary>
		/// 0 is written as "Test" and 1 as "Production"; WriteHeaderV11 writes no GlobalUsageCode
		/// for any other value.
		/// </summary>
		private int usageCode = 0;
		private JoP payloadBindingId = new JoP();
		private JoP pipCode = new JoP();
		private JoP pipInstanceId = new JoP();
		private JoP pipVersion = new JoP();
		private JoP processCode = new JoP();
		/// <summary>
		/// Items are cast to JMi; each gives a classification code through g() and a value through
		/// L().
		/// </summary>
		private Joi qualityOfService = new Joi();
		private JoP partnerDomain = new JoP();
		private JoP partnerBusinessId = new JoP();
		private JoP partnerLocationId = new JoP();
		/// <summary>
		/// Picks between the KnownInitiatingPartner and UnknownInitiatingPartner elements, and
		/// whether partnerUrl is written.
		/// </summary>
		private bool isKnownPartner = true;
		/// <summary>
		/// message, attachmentStartIndex and attachmentSource are set together by B and are used
		/// only by ReadHeaderV11 to match Manifest entries to message parts.
		/// </summary>
		private JMu message = null;
		private int attachmentStartIndex = 0;
		private string attachmentSource = "";
		/// <summary>
		/// When false, yl emits neither the XML declaration nor the DOCTYPE line.
		/// </summary>
		private bool writeProlog = true;
		private JoP partnerUrl = new JoP();
		private JoP fromPartnerBusinessId = new JoP();
		private JoP fromPartnerClassification = new JoP();
		private JoP toPartnerBusinessId = new JoP();
		private JoP toPartnerClassification = new JoP();
		private JoP transactionCode = new JoP();
		private JoP transactionInstanceId = new JoP();
		private JoP timeToAcknowledgeAcceptance = new JoP();
		private JoP timeToAcknowledgeReceipt = new JoP();
		private JoP timeToPerform = new JoP();
		
		public JMo(Object ab) : base(ab, "Service")
		{
			S();
		}

		/// <summary>
		/// Resets fields through the public setters rather than by assigning them, so any
		/// bookkeeping in k also runs; the three timing fields, the free-form text language,
		/// writeProlog and the values stored by B are left as they are.
		/// </summary>
		protected internal void S()
		{
			try
			{
				// If a setter throws Jqo, the remaining resets are skipped, but base.IO() still
				// runs in the finally block.
				D("");
				t("");
				B("");
				X(false);
				L("");
				n("");
				u("");
				j("");
				a("");
				g("");
				attachments.Clear();
				// E(false) sets isSignal true and isAction false, and HM(false) then sets isAction
				// true and isSignal false, so a reset header ends up as an action.
				E(false);
				z("");
				HY("");
				HH("");
				HM(false);
				HO("");
				HK("");
				Ht("");
				HD(0);
				Hp("");
				HF("");
				HQ("");
				Hc("");
				qualityOfService.Clear();
				// The partner domain defaults to "DUNS", the same value ReadHeaderV11 stores when
				// a known partner has no domain element.
				HX("DUNS");
				HL("");
				Hn("");
				Hu("");
				HB(true);
				M("");
				Hj("");
				Hs("");
				Hv("");
				Ha("");
				HW("");
				Hg("");
			}
			catch (Jqo) { }
			finally
			{
				base.IO();
			}
		}

		/// <summary>
		/// Raises the base flag a when the attachment list has been changed since it was last
		/// written or read, for example after a caller adds one item to the list returned by UZ.
		/// </summary>
		protected internal override void eb()
		{			
			if (attachments.Count!=attachmentCount) 
			{
				base.a = true;
			}
		}

		/// <summary>
		/// startIndex is the first position in the message's attachment list that matching
		/// considers, and source is passed to S() on each matched attachment.
		/// </summary>
		public void B (JMu messageSource, int startIndex, string source) 
		{
			message = messageSource;
			attachmentStartIndex = startIndex;
			attachmentSource = source;
		}

		/// <summary>
		/// Builds the header into a JoP and returns its text; every P call is matched by an i call
		/// with the same element name and level, so ProcessControl and ServiceHeader close in
		/// reverse order of opening.
		/// </summary>
		protected internal override string yl()
		{
			JoP xml = new JoP();
			if (writeProlog)
			{
				xml.j("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				// L() of 1 selects the ServiceHeader_MS_V02_00 DTD and WriteHeaderV11, 0 selects
				// the part message guideline DTD and WriteHeaderV20; any other value writes only
				// the empty ServiceHeader and ProcessControl wrappers.
				if (base.L()==1)
					xml.j("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeader_MS_V02_00.dtd\">\r\n");
				else if (base.L()==0)
					xml.j("<!DOCTYPE ServiceHeader SYSTEM \"ServiceHeaderPartMessageGuideline.dtd\">\r\n");
			}
			P(xml, "ServiceHeader", 0, true);
			P(xml, "ProcessControl", 1, true);
			if (base.L()==1)
				WriteHeaderV11(xml);
			else if (base.L()==0)
				WriteHeaderV20(xml);
			i(xml, "ProcessControl", 1);
			i(xml, "ServiceHeader", 0);
			return xml.F();
		}

		/// <summary>
		/// Tracks nesting in level, incremented after each opening tag and decremented before each
		/// closing one; starting at 2, ProcessIdentity opens at 2, its children go at 3, and it
		/// closes at 2 again.
		/// </summary>
		private void WriteHeaderV20(JoP xml)
		{
			int level = 2;
			P(xml, "ProcessIdentity", level++, true);
			u(xml, "GlobalProcessCode", processCode, level);
			u(xml, "GlobalProcessIndicatorCode", pipCode, level);
			Y(xml, "initiatingPartner", "GlobalBusinessIdentifier", partnerBusinessId, level);
			u(xml, "InstanceIdentifier", pipInstanceId, level);
			u(xml, "VersionIdentifier", pipVersion, level);
			i(xml, "ProcessIdentity", --level);
			P(xml, "ServiceRoute", level++, true);
			P(xml, "fromService", level++, true);
			Y(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", fromService, level);
			i(xml, "fromService", --level);
			P(xml, "toService", level++, true);
			Y(xml, "BusinessServiceDescription", "GlobalBusinessServiceCode", toService, level);
			i(xml, "toService", --level);
			i(xml, "ServiceRoute", --level);
			P(xml, "TransactionControl", level++, true);
			t(xml, "AttemptCount", "1", level);
			P(xml, "PartnerRoleRoute", level++, true);
			P(xml, "fromRole", level++, true);
			Y(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", fromRole, level);
			i(xml, "fromRole", --level);
			P(xml, "toRole", level++, true);
			Y(xml, "PartnerRoleDescription", "GlobalPartnerRoleClassificationCode", toRole, level);
			i(xml, "toRole", --level);
			i(xml, "PartnerRoleRoute", --level);
			
			P(xml, "TransactionIdentity", level++, true);
			u(xml, "GlobalTransactionCode", transactionCode, level);
			u(xml, "InstanceIdentifier", transactionInstanceId, level);
			i(xml, "TransactionIdentity", --level);
			// ActionControl and SignalControl are opened here but closed only near the end, so
			// PartnerRoute, inResponseTo and PerformanceControlRequest end up nested inside
			// whichever was opened; when neither flag is set, none of them is wrapped.
			if (isAction)
			{
				P(xml, "ActionControl", level++, true);
				P(xml, "ActionIdentity", level++, true);
				u(xml, "GlobalBusinessActionCode", actionCode, level);
				u(xml, "InstanceIdentifier", actionInstanceId, level);
				// VersionIdentifier is optional and is written only when the stored version is
				// non-empty.
				if (actionStandardVersion.L()>0) u(xml, "VersionIdentifier", actionStandardVersion, level);
				i(xml, "ActionIdentity", --level);
				// For an action, the document function code follows isResponse: "Response" when
				// replying and "Request" otherwise.
				t(xml, "GlobalDocumentFunctionCode", (isResponse)?"Response":"Request", level);
			}
			else if (isSignal)
			{
				P(xml, "SignalControl", level++, true);
			}
			if (isResponse)
			{
				P(xml, "inResponseTo", level++, true);
				P(xml, "ActionIdentity", level++, true);
				u(xml, "GlobalBusinessActionCode", inReplyToActionCode, level);
				u(xml, "InstanceIdentifier", inReplyToInstanceId, level);
				if (inReplyToStandardVersion.L()>0) u(xml, "VersionIdentifier", inReplyToStandardVersion, level);
				i(xml, "ActionIdentity", --level);
				i(xml, "inResponseTo", --level);
			}
			// A signal carries its own InstanceIdentifier, taken from actionInstanceId;
			// ReadHeaderV20 reads it back into the same field.
			if (isSignal) u(xml, "InstanceIdentifier", actionInstanceId, level);
			P(xml, "PartnerRoute", level++, true);
			P(xml, "fromPartner", level++, true);
			P(xml, "PartnerDescription", level++, true);
			Y(xml, "BusinessDescription", "GlobalBusinessIdentifier", fromPartnerBusinessId, level);
			u(xml, "GlobalPartnerClassificationCode", fromPartnerClassification, level);
			i(xml, "PartnerDescription", --level);
			i(xml, "fromPartner", --level);
			P(xml, "toPartner", level++, true);
			P(xml, "PartnerDescription", level++, true);
			Y(xml, "BusinessDescription", "GlobalBusinessIdentifier", toPartnerBusinessId, level);
			u(xml, "GlobalPartnerClassificationCode", toPartnerClassification, level);
			i(xml, "PartnerDescription", --level);
			i(xml, "toPartner", --level);
			i(xml, "PartnerRoute", --level);
			// The PerformanceControlRequest element appears only when at least one of the three
			// durations is non-empty, and each duration inside it is written only if set.
			if (timeToAcknowledgeAcceptance.L()>0 || timeToAcknowledgeReceipt.L()>0 || timeToPerform.L()>0)
			{
				P(xml, "PerformanceControlRequest", level++, true);
				if (timeToAcknowledgeAcceptance.L()>0)
					Y(xml, "timeToAcknowledgeAcceptance", "TimeDuration", timeToAcknowledgeAcceptance, level);
				if (timeToAcknowledgeReceipt.L()>0)
					Y(xml, "timeToAcknowledgeReceipt", "TimeDuration", timeToAcknowledgeReceipt, level);
				if (timeToPerform.L()>0)
					Y(xml, "timeToPerform", "TimeDuration", timeToPerform, level);
				i(xml, "PerformanceControlRequest", --level);
			}
			if (isAction)
			{
				i(xml, "ActionControl", --level);
			}
			else if (isSignal)
			{
				// For a signal, SignalIdentity is written last, just before SignalControl closes,
				// which is where ReadHeaderV20 looks for it.
				P(xml, "SignalIdentity", level++, true);
				u(xml, "GlobalBusinessSignalCode", signalCode, level);
				u(xml, "VersionIdentifier", signalVersion, level);
				i(xml, "SignalIdentity", --level);
				i(xml, "SignalControl", --level);
			}
			i(xml, "TransactionControl", --level);
		}

		/// <summary>
		/// Uses fixed nesting levels instead of a counter; value is a scratch JoP that is refilled
		/// for each attachment field and for the attachment count.
		/// </summary>
		private void WriteHeaderV11(JoP xml)
		{
			JoP value = new JoP();
			P(xml, "ActivityControl", 2, true);
			u(xml, "BusinessActivityIdentifier", businessActivityId, 3);
			P(xml, "MessageControl", 3, true);
			Y(xml, "fromRole", "GlobalPartnerRoleClassificationCode", fromRole, 4);
			Y(xml, "fromService", "GlobalBusinessServiceCode", fromService, 4);
			// The inReplyTo block needs isResponse; its message standard and version are written
			// only when non-empty.
			if (isResponse)
			{
				P(xml, "inReplyTo", 4, true);
				P(xml, "ActionControl", 5, true);
				P(xml, "ActionIdentity", 6, true);
				u(xml, "GlobalBusinessActionCode", inReplyToActionCode, 7);
				if (inReplyToMessageStandard.L()>0) f(xml, "messageStandard", "FreeFormText", freeFormTextLanguage.F(), inReplyToMessageStandard, 7);
				if (inReplyToStandardVersion.L()>0) Y(xml, "standardVersion", "VersionIdentifier", inReplyToStandardVersion, 7);
				i(xml, "ActionIdentity", 6);
				Y(xml, "messageTrackingID", "InstanceIdentifier", inReplyToInstanceId, 6);
				i(xml, "ActionControl", 5);
				i(xml, "inReplyTo", 4);
			}
			P(xml, "Manifest", 4, true);
			// Each attachment becomes an Attachment element with an optional description, a MIME
			// type code and a URI.
			for (int index=0;index<attachments.Count;index++)
			{
				JMh attachment = ((JMh)(attachments[index]));
				P(xml, "Attachment", 5, true);
				value.M(attachment.o());
				if (value.L()>0) f(xml, "description", "FreeFormText", freeFormTextLanguage.F(), value, 6);
				value.M(attachment.B());
				u(xml, "GlobalMimeTypeQualifierCode", value, 6);
				value.M(attachment.n());
				// When the check against "cid:" fails, the URI is rebuilt as "cid:" followed by
				// the attachment's n() value.
				if (!value.wL("cid:"))
				{
					value.M("cid:");
					value.j(attachment.n());
				}
				u(xml, "UniversalResourceIdentifier", value, 6);
				i(xml, "Attachment", 5);
			}
			// Storing the written count here keeps eb from raising the flag again until the list
			// changes.
			attachmentCount = attachments.Count;
			value.M("");
			// value is cleared and then filled from the count, so with 3 attachments
			// numberOfAttachments carries 3, which ReadHeaderV11 checks against the Attachment
			// elements it finds.
			value.L(attachmentCount);
			Y(xml, "numberOfAttachments", "CountableAmount", value, 5);
			P(xml, "ServiceContentControl", 5, true);
			if (isAction)
			{
				P(xml, "ActionIdentity", 6, true);
				u(xml, "GlobalBusinessActionCode", actionCode, 7);
				if (actionMessageStandard.L()>0) f(xml, "messageStandard", "FreeFormText", freeFormTextLanguage.F(), actionMessageStandard, 7);
				if (actionStandardVersion.L()>0) Y(xml, "standardVersion", "VersionIdentifier", actionStandardVersion, 7);
				i(xml, "ActionIdentity", 6);
			}
			else if (isSignal)
			{
				P(xml, "SignalIdentity", 6, true);
				u(xml, "GlobalBusinessSignalCode", signalCode, 7);
				u(xml, "VersionIdentifier", signalVersion, 7);
				i(xml, "SignalIdentity", 6);
			}
			i(xml, "ServiceContentControl", 5);
			i(xml, "Manifest", 4);
			Y(xml, "toRole", "GlobalPartnerRoleClassificationCode", toRole, 4);
			Y(xml, "toService", "GlobalBusinessServiceCode", toService, 4);
			i(xml, "MessageControl", 3);
			i(xml, "ActivityControl", 2);
			switch (usageCode)
			{
				case 0:
					t(xml, "GlobalUsageCode", "Test", 2);
					break;
				case 1:
					t(xml, "GlobalUsageCode", "Production", 2);
					break;
			}
			// The payload binding id is optional and skipped when empty, while pipCode,
			// pipInstanceId and pipVersion are always written.
			if (payloadBindingId.L() > 0) Y(xml, "partnerDefinedPIPPayloadBindingId", "ProprietaryReferenceIdentifier", payloadBindingId, 2);
			Y(xml, "pipCode", "GlobalProcessIndicatorCode", pipCode, 2);
			Y(xml, "pipInstanceId", "InstanceIdentifier", pipInstanceId, 2);
			Y(xml, "pipVersion", "VersionIdentifier", pipVersion, 2);
			if (qualityOfService.Count>0)
			{
				P(xml, "QualityOfServiceSpecification", 2, true);
				for (int index=0;index<qualityOfService.Count;index++)
				{
					JMi element = ((JMi)(qualityOfService[index]));
					P(xml, "QualityOfServiceElement", 3, true);
					t(xml, "QualityOfServiceClassificationCode", element.g(), 4);
					t(xml, "Value", element.L(), 4);
					i(xml, "QualityOfServiceElement", 3);
				}
				i(xml, "QualityOfServiceSpecification", 2);
			}
			// The wrapper name comes from isKnownPartner, and the same expression picks the
			// closing tag so the two match.
			P(xml, (isKnownPartner)?"KnownInitiatingPartner":"UnknownInitiatingPartner", 2, true);
			P(xml, "PartnerIdentification", 3, true);
			if (partnerDomain.L()>0) f(xml, "domain", "FreeFormText", freeFormTextLanguage.F(), partnerDomain, 4);
			u(xml, "GlobalBusinessIdentifier", partnerBusinessId, 4);
			if (partnerLocationId.L() > 0) Y(xml, "locationID", "Value", partnerLocationId, 4);
			// Only an unknown partner carries a UniformResourceLocator.
			if (!isKnownPartner) u(xml, "UniformResourceLocator", partnerUrl, 4);
			i(xml, "PartnerIdentification", 3);
			i(xml, (isKnownPartner)?"KnownInitiatingPartner":"UnknownInitiatingPartner", 2);
		}
		
		/// <summary>
		/// Uses the same L() values as yl: 1 reads with ReadHeaderV11 and 0 with ReadHeaderV20.
		/// </summary>
		protected internal override void yN()
		{
			if (base.L()==1)
				ReadHeaderV11();
			else if (base.L()==0)
				ReadHeaderV20();
		}

		/// <summary>
		/// Each X call reads a value at a relative path; where a third argument is given it climbs
		/// as many levels as the path goes down, for example three ".." for
		/// fromService/BusinessServiceDescription/GlobalBusinessServiceCode.
		/// </summary>
		private void ReadHeaderV20()
		{
			Y("/ServiceHeader/ProcessControl/ProcessIdentity");
			X(processCode, "GlobalProcessCode");
			X(pipCode, "GlobalProcessIndicatorCode");
			X(pipInstanceId, "InstanceIdentifier");
			X(pipVersion, "VersionIdentifier");
			X(partnerBusinessId, "initiatingPartner/GlobalBusinessIdentifier", "../..");
			Y("../ServiceRoute");
			X(fromService, "fromService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..");
			X(toService, "toService/BusinessServiceDescription/GlobalBusinessServiceCode", "../../..");

			Y("../TransactionControl/PartnerRoleRoute");
			X(fromRole, "fromRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..");
			X(toRole, "toRole/PartnerRoleDescription/GlobalPartnerRoleClassificationCode", "../../..");

			Y("../TransactionIdentity");
			X(transactionCode, "GlobalTransactionCode");
			X(transactionInstanceId, "InstanceIdentifier");

			Y("..");
			bool found;
			// Y is called with false for elements that may be absent; here the flag is true only
			// when no ActionControl was found, so exactly one of the two lookups is made with
			// true.
			isAction = found = Y("ActionControl", false);
			if (found)
			{
				Y("ActionIdentity");
				X(actionCode, "GlobalBusinessActionCode");
				X(actionInstanceId, "InstanceIdentifier");
				// The action version is read only when iz reports a VersionIdentifier, matching
				// the writer, which omits it when empty.
				if (iz("VersionIdentifier")) X(actionStandardVersion, "VersionIdentifier", "..", false);
				Y("../..");
			}
			isSignal = found = Y("SignalControl", !isAction);
			if (found)
			{
				Y("SignalIdentity");
				X(signalCode, "GlobalBusinessSignalCode");
				X(signalVersion, "VersionIdentifier");
				// The signal's instance identifier sits one level above SignalIdentity and is
				// stored in actionInstanceId, the field the writer takes it from.
				X(actionInstanceId, "../InstanceIdentifier");
				Y("..");
			}
			// A header holding both ActionControl and SignalControl is rejected with code 3008.
			if (isAction && isSignal) throw new Jqo(3008, "Cannot specify both a signal and an action.");
			if (isAction)
				Y("ActionControl");
			else if (isSignal)
				Y("SignalControl");

			// PartnerRoute is looked up relative to ActionControl or SignalControl, where
			// WriteHeaderV20 places it.
			Y("PartnerRoute");
			X(fromPartnerBusinessId, "fromPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..");
			X(fromPartnerClassification, "fromPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..");
			X(toPartnerBusinessId, "toPartner/PartnerDescription/BusinessDescription/GlobalBusinessIdentifier", "../../../..");
			X(toPartnerClassification, "toPartner/PartnerDescription/GlobalPartnerClassificationCode", "../../..");

			// The reply block is looked up one level above PartnerRoute; its presence sets
			// isResponse.
			isResponse = found = Y("../inResponseTo/ActionIdentity", isSignal);
			if (found)
			{
				X(inReplyToActionCode, "GlobalBusinessActionCode");
				X(inReplyToInstanceId, "InstanceIdentifier");
			}
		}

		/// <summary>
		/// Reads in document order, rejecting with Jqo an attachment count that does not match, an
		/// unknown usage code, both action and signal, or both a known and an unknown partner.
		/// </summary>
		private void ReadHeaderV11()
		{
			Y("/ServiceHeader/ProcessControl/ActivityControl");
			X(businessActivityId, "BusinessActivityIdentifier");
			Y("MessageControl");
			X(fromRole, "fromRole/GlobalPartnerRoleClassificationCode", "../..");
			X(fromService, "fromService/GlobalBusinessServiceCode", "../..");
			bool found;
			// When inReplyTo/ActionControl exists, isResponse is set and the optional
			// ActionIdentity parts are read; the messageTrackingID identifier is read whether or
			// not ActionIdentity is present.
			isResponse = found = Y("inReplyTo/ActionControl", false);
			JoP usageText;
			JoP countText;
			int count;
			if (found)
			{
				if (Y("ActionIdentity", false))
				{
					X(inReplyToActionCode, "GlobalBusinessActionCode");
					if (Y("messageStandard", false)) X(inReplyToMessageStandard, "FreeFormText", "../..");
					if (Y("standardVersion", false)) X(inReplyToStandardVersion, "VersionIdentifier", "../..");
					Bi("..");
				}
				X(inReplyToInstanceId, "messageTrackingID/InstanceIdentifier", "../../../..");
			}

			Y("Manifest");

			JoP description;
			JoP uri;
			JoP mimeType;
			JMh attachment;
			Joi messageAttachments;
			bool matched;
			int index;
			string contentId;
			string error;
			// Attachment elements are addressed by a 1-based position derived from the list size,
			// so Attachment[1], Attachment[2] and so on are read until one is missing; this starts
			// at 1 only when the list is empty, as S() leaves it.
			while(Y("Attachment[" + (attachments.Count + 1).ToString() + "]", false))
			{
				description = new JoP();
				uri = new JoP();
				mimeType = new JoP();
				if (Y("description", false)) X(description, "FreeFormText", "../..");
				X(mimeType, "GlobalMimeTypeQualifierCode", "..");
				X(uri, "UniversalResourceIdentifier", "../..");
				uri.F(4);
				attachment = null;
				// With a source message set by B, the Manifest entry must match one of that
				// message's attachments at or after attachmentStartIndex; without one, a new JMh
				// is built from the Manifest's MIME type.
				if (message != null)
				{
					messageAttachments = message.nV();
					matched = false;
					
					for (index = attachmentStartIndex; index < messageAttachments.Count && !matched; index++)
					{
						attachment = (JMh)messageAttachments[index];
						contentId = attachment.t();	// content id
						
						// Angle brackets are removed from the content id before comparing, so
						// "<abc>" becomes "abc>" and then "abc".
						if (contentId.StartsWith("<", StringComparison.Ordinal))
							contentId = contentId.Substring(1, contentId.Length -1); 
						
						if (contentId.EndsWith(">", StringComparison.Ordinal))
							contentId = contentId.Substring(0, contentId.Length - 1); 

						// The loop stops on the first match, leaving attachment pointing at the
						// matched item.
						matched = uri.z(contentId);
					}
					// A Manifest entry with no matching message part fails with code 3006.
					if (!matched)
					{
						error = "Cannot find attachment with matching content id.";
						throw new Jqo(3006, error);
					}
					attachment.S(attachmentSource);
				}
				else
				{
					attachment = new JMh();
					attachment.t(mimeType.F());
				}
				attachment.j(uri.F());				
				attachment.P(description.F());
				attachments.Add(attachment);
			}
			countText = new JoP();
			X(countText, "numberOfAttachments/CountableAmount", "../..");
			count = countText.V();
			// The declared numberOfAttachments must equal the number of Attachment elements read,
			// otherwise code 3008 is raised.
			if (count!=attachments.Count)
			{
				throw new Jqo(3008, "Invalid number of attachments.");
			}
			// Storing the count keeps eb from flagging the freshly read list as changed.
			attachmentCount = count;
			Y("ServiceContentControl");
			isAction = found = Y("ActionIdentity", false);
			if (found)
			{
				X(actionCode, "GlobalBusinessActionCode");
				if (Y("messageStandard", false)) X(actionMessageStandard, "FreeFormText", "../..");
				if (Y("standardVersion", false)) X(actionStandardVersion, "VersionIdentifier", "../..");
				Y("..");
			}
			// As in ReadHeaderV20, the signal lookup is passed true only when no action was found.
			isSignal = found = Y("SignalIdentity", !isAction);
			if (found)
			{
				X(signalCode, "GlobalBusinessSignalCode");
				X(signalVersion, "VersionIdentifier", "../..");
			}
			if (isAction && isSignal) throw new Jqo(3008, "Cannot specify both a signal and an action.");
			X(toRole, "../../toRole/GlobalPartnerRoleClassificationCode", "../..");
			X(toService, "toService/GlobalBusinessServiceCode", "../..");
			usageText = new JoP();
			X(usageText, "../../GlobalUsageCode", "..");
			// "test" maps to 0 and "production" to 1, the two values WriteHeaderV11 emits; any
			// other text raises code 3008.
			if (usageText.wj("test"))
			{
				usageCode = 0;
			}
			else if (usageText.wj("production"))
			{
				usageCode = 1;
			}
			else
			{
				throw new Jqo(3008, "Unknown value for GlobalUsageCode.");
			}
			if (Y("partnerDefinedPIPPayloadBindingId", false)) X(payloadBindingId, "ProprietaryReferenceIdentifier", "../..");
			S(pipCode, "pipCode/GlobalProcessIndicatorCode", true);
			S(pipInstanceId, "../../pipInstanceId/InstanceIdentifier", true);
			X(pipVersion, "../../pipVersion/VersionIdentifier", "../..");
			// The quality-of-service list is cleared and then filled from
			// QualityOfServiceElement[1], [2] and so on until one is missing.
			if (Y("QualityOfServiceSpecification", false))
			{
				qualityOfService.Clear();
				while(Y("QualityOfServiceElement[" + (qualityOfService.Count+1).ToString() + "]", false))
				{
					JoP classification = new JoP();
					JoP elementValue = new JoP();
					S(classification, "QualityOfServiceClassificationCode", true);
					X(elementValue, "../Value", "../..");
					qualityOfService.Add(new JMi(classification.F(), elementValue.F()));
				}
				Y("..");
			}
			// A known partner is looked for first; if absent the unknown one is required, and
			// finding both raises code 3008.
			isKnownPartner = found = Y("KnownInitiatingPartner", false);
			if (!found) Y("UnknownInitiatingPartner");
			else if (found && Y("../UnknownInitiatingPartner", false)) throw new Jqo(3008, "Cannot specify both known and unkwnon partner.");
			Y("PartnerIdentification");
			if (isKnownPartner)
			{
				// A known partner without a domain element gets "DUNS", the same default S() sets.
				if (Y("domain", false)) X(partnerDomain, "FreeFormText/", "../..");
				else partnerDomain.M("DUNS");
				X(partnerBusinessId, "GlobalBusinessIdentifier", "..");
				if (Y("locationID", false)) X(partnerLocationId, "Value/", "../..");
			}
			else S(partnerUrl, "UniformResourceLocator", true);
			Y("..");
		}

		/// <summary>
		/// The getters that follow each return the current text of one field, or a flag, count or
		/// list as held.
		/// </summary>
		public string w()
		{
			return actionInstanceId.F();
		}

		public string M()
		{
			return businessActivityId.F();
		}

		public string L()
		{
			return freeFormTextLanguage.F();
		}

		public string j()
		{
			return fromRole.F();
		}

		public string F()
		{
			return fromService.F();
		}

		public bool UI()
		{
			return isResponse;
		}

		public string UU()
		{
			return inReplyToActionCode.F();
		}

		public string Ub()
		{
			return inReplyToMessageStandard.F();
		}

		public string UO()
		{
			return inReplyToStandardVersion.F();
		}

		public string US()
		{
			return inReplyToInstanceId.F();
		}
	
		public string UC()
		{
			return toRole.F();
		}

		public string UY()
		{
			return toService.F();
		}

		public bool UN()
		{
			return isAction;
		}

		public string Uw()
		{
			return actionCode.F();
		}

		public string UA()
		{
			return actionMessageStandard.F();
		}

		public string Ue()
		{
			return actionStandardVersion.F();
		}

		public bool UK()
		{
			return isSignal;
		}

		public string Ur()
		{
			return signalCode.F();
		}

		public string Ud()
		{
			return signalVersion.F();
		}

		public int Uh()
		{
			return usageCode;
		}

		public string UM()
		{
			return payloadBindingId.F();
		}

		public string UT()
		{
			return pipCode.F();
		}

		public string UL()
		{
			return pipInstanceId.F();
		}

		public string UQ()
		{
			return pipVersion.F();
		}

		public string Uj()
		{
			return processCode.F();
		}

		/// <summary>
		/// Returns the list field itself, the one WriteHeaderV11 writes from.
		/// </summary>
		public Joi Uv()
		{
			return qualityOfService;
		}

		public bool Ux()
		{
			return isKnownPartner;
		}

		public string UF()
		{
			return partnerBusinessId.F();
		}

		public string Up()
		{
			return partnerLocationId.F();
		}

		public string UG()
		{
			return partnerUrl.F();
		}

		/// <summary>
		/// Returns the attachment list field itself; adding to or removing from it changes the
		/// Count that eb compares with attachmentCount.
		/// </summary>
		public Joi UZ()
		{
			return attachments;
		}

		public string bS()
		{
			return fromPartnerBusinessId.F();
		}

		public string bC()
		{
			return fromPartnerClassification.F();
		}

		public string bY()
		{
			return toPartnerBusinessId.F();
		}

		public string bw()
		{
			return toPartnerClassification.F();
		}

		public string bM()
		{
			return transactionCode.F();
		}

		public string bL()
		{
			return transactionInstanceId.F();
		}

		public string bj()
		{
			return timeToAcknowledgeAcceptance.F();
		}

		public string bF()
		{
			return timeToAcknowledgeReceipt.F();
		}
		
		public string OI()
		{
			return timeToPerform.F();
		}

		/// <summary>
		/// The string setters that follow each store their value through the base helper k.
		/// </summary>
		public void M(string value)
		{
			k(actionInstanceId, value);
		}
		
		public void D(string value)
		{
			k(businessActivityId, value);
		}

		public void F(string value)
		{
			k(freeFormTextLanguage, value);
		}

		public void t(string value)
		{
			k(fromRole, value);
		}

		public void B(string value)
		{
			k(fromService, value);
		}

		public void X(bool value)
		{
			isResponse = value;
		}

		public void L(string value)
		{
			k(inReplyToActionCode, value);
		}

		public void n(string value)
		{
			k(inReplyToMessageStandard, value);
		}

		public void u(string value)
		{
			k(inReplyToStandardVersion, value);
		}

		public void j(string value)
		{
			k(inReplyToInstanceId, value);
		}

		public void a(string value)
		{
			k(toRole, value);
		}

		public void g(string value)
		{
			k(toService, value);
		}

		/// <summary>
		/// Controls only whether yl writes the prolog and DOCTYPE lines.
		/// </summary>
		public void R(bool value)
		{
			writeProlog = value;
		}
		/// <summary>
		/// E(true) makes the header an action and E(false) makes it a signal; the two flags always
		/// end up opposite.
		/// </summary>
		public void E(bool value)
		{
			isAction = !(isSignal = !value);
		}

		public void z(string value)
		{
			k(actionCode, value);
		}

		public void HY(string value)
		{
			k(actionMessageStandard, value);
		}

		public void HH(string value)
		{
			k(actionStandardVersion, value);
		}

		/// <summary>
		/// Mirror of E: HM(true) makes the header a signal and HM(false) an action.
		/// </summary>
		public void HM(bool value)
		{
			isSignal = !(isAction = !value);
		}

		public void HO(string value)
		{
			k(signalCode, value);
		}

		public void HK(string value)
		{
			k(signalVersion, value);
		}

		/// <summary>
		/// Besides storing the usage code, sets the base flag a directly.
		/// </summary>
		public void HD(int value)
		{
			usageCode = value;
			base.a = true;
		}

		public void Hp(string value)
		{
			k(payloadBindingId, value);
		}

		public void HF(string value)
		{
			k(pipCode, value);
		}

		public void HQ(string value)
		{
			k(pipInstanceId, value);
		}

		public void Hc(string value)
		{
			k(pipVersion, value);
		}

		public void Ht(string value)
		{
			k(processCode, value);
		}

		public void HB(bool value)
		{
			isKnownPartner = value;
		}

		public void HX(string value)
		{
			k(partnerDomain, value);
			}

		public void HL(string value)
		{
			k(partnerBusinessId, value);
		}

		public void Hn(string value)
		{
			k(partnerLocationId, value);
		}

		public void Hu(string value)
		{
			k(partnerUrl, value);
		}

		public void Hj(string value)
		{
			k(fromPartnerBusinessId, value);
		}
		
		public void Hs(string value)
		{
			k(fromPartnerClassification, value);
		}

		public void Hv(string value)
		{
			k(toPartnerBusinessId, value);
		}

		public void Ha(string value)
		{
			k(toPartnerClassification, value);
		}

		public void Hg(string value)
		{
			k(transactionCode, value);
		}

		public void HW(string value)
		{
			k(transactionInstanceId, value);
		}

		public void HR(string value)
		{
			k(timeToAcknowledgeAcceptance, value);
		}

		public void HE(string value)
		{
			k(timeToAcknowledgeReceipt, value);
		}

		public void HI(string value)
		{
			k(timeToPerform, value);
		}
	}
}
