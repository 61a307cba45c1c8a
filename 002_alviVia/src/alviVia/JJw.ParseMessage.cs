/*
 * Reads the ebXML Messaging header of a received message and copies its values into this object's
 * fields. ParseRequestAsync is the entry point for a whole request: it optionally checks for
 * duplicate message ids, configures and runs the hjt parser, and enforces signature and encryption
 * requirements. It marks the request as parsed so that later calls do nothing.
 * ParseMessagingHeaderAsync locates the Messaging element and sends each UserMessage child to
 * ParseUserMessageAsync and each SignalMessage child to C. ParseUserMessageAsync walks one
 * UserMessage, enforces which children may appear and how often, and fills the party,
 * collaboration, property and payload state.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
	internal abstract partial class JJw : hi, Jeu, Jgh {
		/// <summary>
		/// The header text is tried first, wrapped in a synthetic Header root so it parses as one
		/// XML document. Only when no Messaging element is found there is the full envelope from
		/// hjt.ES() read. If neither has one, Jqo 1201 is thrown. An empty header returns before
		/// any parsing.
		/// </summary>
		internal async Task ParseMessagingHeaderAsync() {
			Ol(hjt.En());
			string header = hjt.Ef();
			if (header.Length <= 0) return;
			yW();
			oB parser = new oB(this, biz);
			parser.ik(true);
			await parser.ij("<Header>" + header + "</Header>");
			if (!parser.iz("/Header/Messaging")) {
				// IO() runs on the same parser before the envelope is loaded into it.
				parser.IO();
				await parser.ij(hjt.ES());
				if (parser.iz("/Envelope/Header/Messaging"))
					parser.Bi("/Envelope/Header/Messaging");
				else
					throw new Jqo(1201, "There is no ebXML Messaging element.");
			} else
				parser.Bi("/Header/Messaging");
			y = parser.yx();
			// When yx() gives a value that JqY.bL treats as blank, y falls back to "eb3".
			if (JqY.bL(y)) y = "eb3";
			Joi elements = parser.yK();
			// signalCount counts only SignalMessage elements, so the order Signal, User, Signal
			// passes 1 and then 2 to C. Children of any other kind are skipped without error.
			int signalCount = 0;
			int index = 0;
			while (index < elements.Count) {
				oJ element = (oJ) elements[index];
				if (element.F("UserMessage"))
					await ParseUserMessageAsync(parser, element);
				else if (element.F("SignalMessage")) {
					signalCount = signalCount + 1;
					C(parser, element, signalCount);
				}
				index = index + 1;
			}
		}

		internal async Task ParseRequestAsync() {
			// NFd at 2 or above marks a finished parse, so a repeat call only logs at level 2 and
			// returns without throwing.
			if (NFd >= 2)
				j(2, "The request is already parsed and will not be re-parsed.");
			else {
				// mFd is cleared on each run so an earlier duplicate result does not carry over.
				// It is set again if any of the three id checks below returns 1.
				mFd = false;
				if (hii) {
					// With hii enabled, a blank Bh() fails with 1218 before any duplicate lookup
					// is made.
					if (JqY.bL(Bh())) {
						string message = "LogDirectory must be set if DetectDuplicates is enabled.";
						j(0, message);
						la(1218);
						throw new Jqo(1218, message);
					}
					// Each id (hil, hio, tt) is looked up only when it is non-blank. The lookups
					// are independent, so one run can log several duplicates.
					if (!JqY.bL(hil)) {
						int messageIdResult = await o(false, "messageId", hjt.ES());
						if (messageIdResult == 1) {
							mFd = true;
							j(0, "Duplicate message detected with Id: " + hil);
						}
					}
					if (!JqY.bL(hio)) {
						int pullMessageIdResult = await o(false, "pullMessageId", hjt.ES());
						if (pullMessageIdResult == 1) {
							mFd = true;
							j(0, "Duplicate message detected with Id: " + hio);
						}
					}
					if (!JqY.bL(tt)) {
						int receiptMessageIdResult = await o(false, "receiptMessageId", hjt.ES());
						if (receiptMessageIdResult == 1) {
							mFd = true;
							j(0, "Duplicate message detected with Id: " + tt);
						}
					}
				}
				j(1, "Parsing eb message.");
				hjt.pp(tf);
				hjt.L(Gl());
				hjt.gk(wJ());
				hjt.o(hkc);
				hjt.C(hkd);
				hjt.q("/Envelope/Header/Messaging");
				hjt.g(Z);
				try {
					// After EX() completes, t receives hjt.P() and every index below R() is copied
					// through S.
					await hjt.EX();
					t(hjt.P());
					int index = 0;
					while (index < R()) {
						S(index, hjt.a(index));
						index = index + 1;
					}
					if (I != null) {
						await BB();
						I = null;
					}
				} catch (Jqo ex) {
					la(ex.n());
					throw ex;
				} finally {
					// This cleanup runs on success and on failure. When hjb is set and hji is
					// present, QN() is called with any exception ignored, and both fields are
					// reset. lO receives hjt.M() only when wJ() is null.
					if (hjb && hji != null) {
						try {
							hji.QN();
						} catch (Exception) {
						}
						hji = null;
						hjb = false;
					}
					if (wJ() == null) {
						lO(hjt.M());
					}
				}
				// The signature and encryption checks apply only when bit 2 of wT() is set. For
				// example, wT() of 6 enforces them and wT() of 5 does not. They run only after a
				// successful parse.
				if ((wT() & 2) == 2) {
					if (hjn && !hjt.Oj()) {
						string message = "RequireSignature is set to 'True', but the message is not signed.";
						j(0, message);
						la(1239);
						throw new Jqo(1239, message);
					}
					if (Q && !hjt.Oc()) {
						string message = "RequireEncryption is set to 'True', but the message is not encrypted.";
						j(0, message);
						la(1240);
						throw new Jqo(1240, message);
					}
				}
				// NFd becomes 2 before wz() runs, so the request counts as parsed even if wz
				// throws.
				NFd = 2;
				try {
					await wz();
				} catch (Jqo ex) {
					la(ex.n());
					throw ex;
				}
				j(1, "Finished parsing eb message.");
			}
		}

		internal async Task ParseUserMessageAsync(oB parser, oJ userMessage) {
			// A null element returns without touching any state. Otherwise hje and bit 2 of hjq
			// (other bits kept by the OR) are set before validation, so they stay set even when a
			// later check throws.
			if (userMessage == null) return;
			BQ();
			hje = true;
			j(2, "Found UserMessage element.");
			hjq = hjq | 2;
			// An MPC mismatch is only logged and passed to vn; parsing continues. The comparison
			// is made only when ty is non-blank.
			if (!JqY.bL(ty)) {
				string mpc = k(userMessage, "mpc", true);
				if (!JqY.KQ(ty, mpc)) {
					string message = "The MPC in the response does not match the MPC in the request: expected: "
						+ ty + ", but was: " + mpc;
					j(0, message);
					vn(mpc);
				}
			}
			oJ partyInfo = null;
			oJ messageInfo = null;
			oJ collaborationInfo = null;
			int childIndex = 0;
			// Children are read in document order. MessageInfo, PartyInfo and CollaborationInfo
			// may each occur at most once and must all be present, which is checked after the
			// loop. MessageProperties and PayloadInfo may repeat, and their entries accumulate in
			// hiw and hix.
			while (childIndex < userMessage.fJ()) {
				oJ child = userMessage.Bl(childIndex);
				if (child.F("MessageInfo")) {
					j(2, "Found MessageInfo element.");
					if (messageInfo != null) {
						string message = "Invalid eb message (MessageInfo element can only occur once).";
						j(0, message);
						la(1201);
						throw new Jqo(1201, message);
					}
					messageInfo = child;
					string messageId = M(child, "MessageId", true);
					hin = false;
					lE(messageId);
					e = messageId;
					f = M(child, "Timestamp", true);
					// Of MessageId, Timestamp and RefToMessageId, only RefToMessageId is read with
					// false as the third argument, and only it is checked for blank before
					// logging.
					him = M(child, "RefToMessageId", false);
					j(2, "\tMessageId: " + hil + ", Timestamp: " + f);
					if (!JqY.bL(him)) j(2, "\tRefToMessageId: " + him);
				} else if (child.F("PartyInfo")) {
					j(2, "Found PartyInfo element.");
					if (partyInfo != null) {
						string message = "Invalid eb message (PartyInfo element can only occur once).";
						j(0, message);
						la(1201);
						throw new Jqo(1201, message);
					}
					partyInfo = child;
					oJ fromParty = null;
					oJ toParty = null;
					int partyIndex = 0;
					// Inside PartyInfo only From and To are accepted, each at most once. Any other
					// child throws.
					while (partyIndex < partyInfo.fJ()) {
						oJ party = partyInfo.Bl(partyIndex);
						if (party.F("From")) {
							if (fromParty != null) {
								string message = "Invalid eb message (From element can only occur once).";
								j(0, message);
								la(1201);
								throw new Jqo(1246, message);
							}
							fromParty = party;
							j(2, "Found From element in PartyInfo.");
							hxw.R(M(fromParty, "Role", true));
							int idIndex = 0;
							// Every PartyId under From is passed to hxw.j with its text and
							// optional type, so several ids can reach hxw. Children of other names
							// are ignored. To is handled the same way below with hiv.
							while (idIndex < fromParty.fJ()) {
								oJ partyId = fromParty.Bl(idIndex);
								if (partyId.F("PartyId"))
									hxw.j(partyId.fT(), k(partyId, "type", false));
								idIndex = idIndex + 1;
							}
							j(2, "\tPartyId: " + hxw.w() + ", Role: " + hxw.P() + ", @type: " + hxw.g());
						} else if (party.F("To")) {
							if (toParty != null) {
								string message = "Invalid eb message (To element can only occur once).";
								j(0, message);
								la(1201);
								throw new Jqo(1247, message);
							}
							toParty = party;
							j(2, "Found To element in PartyInfo.");
							hiv.R(M(toParty, "Role", true));
							int idIndex = 0;
							while (idIndex < toParty.fJ()) {
								oJ partyId = toParty.Bl(idIndex);
								if (partyId.F("PartyId"))
									hiv.j(partyId.fT(), k(partyId, "type", false));
								idIndex = idIndex + 1;
							}
							j(2, "\tPartyId: " + hiv.w() + ", Role: " + hiv.P() + ", @type: " + hiv.g());
						} else {
							string message = "Invalid eb message (unexpected element: " + party.L() + ").";
							j(0, message);
							la(1201);
							throw new Jqo(1201, message);
						}
						partyIndex = partyIndex + 1;
					}
					if (fromParty == null) {
						string message = "Invalid eb message (Cannot find From element).";
						j(0, message);
						la(1201);
						throw new Jqo(1201, message);
					}
					if (toParty == null) {
						string message = "Invalid eb message (Cannot find To element).";
						j(0, message);
						la(1201);
						throw new Jqo(1201, message);
					}
					// BJ() runs only after both From and To have been found.
					BJ();
				} else if (child.F("CollaborationInfo")) {
					j(2, "Found CollaborationInfo element.");
					if (collaborationInfo != null) {
						string message = "Invalid eb message (CollaborationInfo element can only occur once).";
						j(0, message);
						la(1201);
						throw new Jqo(1201, message);
					}
					collaborationInfo = child;
					// AgreementRef is read with false and may be absent. Service, Action and
					// ConversationId are all read with true.
					oJ agreementRef = B(collaborationInfo, "AgreementRef", false);
					if (agreementRef != null) {
						j(2, "Found AgreementRef element.");
						tU = agreementRef.fT();
						to = k(agreementRef, "type", false);
						tJ = k(agreementRef, "pmode", false);
						j(2, "\tAgreementRef: " + tU + ", @type: " + to + ", @pmode: " + tJ);
					}
					oJ service = B(child, "Service", true);
					j(2, "Found Service element.");
					ts = service.fT();
					td = k(service, "type", false);
					j(2, "\tService: " + ts + ", @type: " + td);
					tr = M(child, "Action", true);
					j(2, "Found Action element.");
					j(2, "\tAction: " + tr);
					tC = M(child, "ConversationId", true);
					j(2, "Found ConversationId element.");
					j(2, "\tConversationId: " + tC);
				} else if (child.F("MessageProperties")) {
					j(2, "Found MessageProperties element.");
					int propertyIndex = 0;
					while (propertyIndex < child.fJ()) {
						oJ propertyElement = child.Bl(propertyIndex);
						if (propertyElement.F("Property")) {
							j(2, "Found Property element.");
							// Each Property is appended to hiw in document order, with its name
							// read with true and its type with false.
							JeB property = new JeB(k(propertyElement, "name", true), propertyElement.fT(), k(propertyElement, "type", false));
							hiw.Add(property);
							j(2, "\tName: " + property.ym() + ", Value: " + property.yO() + ", @type: " + property.yT());
						}
						propertyIndex = propertyIndex + 1;
					}
				} else if (child.F("PayloadInfo")) {
					j(2, "Found PayloadInfo element.");
					int partIndex = 0;
					while (partIndex < child.fJ()) {
						oJ partInfo = child.Bl(partIndex);
						if (partInfo.F("PartInfo")) {
							j(2, "Found PartInfo element.");
							JeP part = new JeP();
							string href = k(partInfo, "href", false);
							part.aN(href);
							hix.Add(part);
							bool hasMimeType = false;
							bool hasNamedProperty = false;
							oJ partProperties = B(partInfo, "PartProperties", false);
							if (partProperties != null) {
								j(2, "Found PartProperties element.");
								int propertyIndex = 0;
								while (propertyIndex < partProperties.fJ()) {
									oJ propertyElement = partProperties.Bl(propertyIndex);
									if (propertyElement.F("Property")) {
										j(2, "Found Property element.");
										string name = k(propertyElement, "name", true);
										string value = propertyElement.fT();
										j(2, "\tName: " + name + ", Value: " + value);
										// MimeType, CompressionType and the name held in tq are
										// matched through Jwq.g. Any other property is kept on the
										// part as a JeB. The two flags record whether the MIME
										// part still has to supply the content type or the tq
										// value.
										if (Jwq.g(name, "MimeType")) {
											part.a(value);
											part.S(value);
											hasMimeType = true;
										} else if (Jwq.g(name, "CompressionType")) {
											part.k(value);
										} else if (Jwq.g(name, tq)) {
											part.g(value);
											part.E(value);
											hasNamedProperty = true;
										} else {
											JeB property = new JeB(name, value);
											part.aJ(property);
										}
									}
									propertyIndex = propertyIndex + 1;
								}
							}
							JMq mimePart = null;
							// A blank href, or one starting with "#", uses hjt.OD(). When part.P()
							// starts with "cid:", the first 4 characters are dropped before
							// calling gw, so "cid:abc" looks up "abc". In any other case mimePart
							// stays null and nothing is filled in from a MIME part.
							if (JqY.bL(href) || href.StartsWith("#", StringComparison.Ordinal))
								mimePart = hjt.OD();
							else if (part.P().StartsWith("cid:", StringComparison.Ordinal))
								mimePart = await hjt.gw(JqY.KW(part.P(), 4));
							if (mimePart != null) {
								if (!hasMimeType) {
									JoP contentType = new JoP();
									mimePart.V(contentType);
									if (contentType.L() > 0)
										part.a(contentType.F());
								}
								if (!hasNamedProperty) {
									JoP primaryValue = new JoP();
									mimePart.EU(primaryValue);
									JoP secondaryValue = new JoP();
									mimePart.Ei(secondaryValue);
									// When the primary value is empty, the secondary one is used
									// instead. For example, an empty primary and a secondary of
									// "x.txt" give "x.txt" to aa, E and q.
									if (!(primaryValue.L() > 0)) primaryValue = secondaryValue;
									if (primaryValue.L() > 0) {
										part.aa(primaryValue.F());
										part.E(secondaryValue.F());
										part.q(secondaryValue.F());
									}
								}
							}
							// ag(false) is called for every PartInfo, whether or not a MIME part
							// was found.
							part.ag(false);
						}
						partIndex = partIndex + 1;
					}
				} else j(2, "Unknown element " + child.L());
				childIndex = childIndex + 1;
			}
			// The checks run in the order PartyInfo, MessageInfo, CollaborationInfo, so a message
			// missing several of them reports PartyInfo first.
			if (partyInfo == null) {
				string message = "Invalid eb message (Cannot find PartyInfo element).";
				j(0, message);
				la(1201);
				throw new Jqo(1201, message);
			}
			if (messageInfo == null) {
				string message = "Invalid eb message (Cannot find MessageInfo element).";
				j(0, message);
				la(1201);
				throw new Jqo(1201, message);
			}
			if (collaborationInfo == null) {
				string message = "Invalid eb message (Cannot find CollaborationInfo element).";
				j(0, message);
				la(1201);
				throw new Jqo(1201, message);
			}
		}
	}
}
