/*
 * Three nested async state machines of JJw, each keeping its progress in an integer state field:
 * -1 while running, a small non-negative number at a suspended await, and -2 once finished. gWZ
 * reads or writes one named setting. Each name is tested in turn against hkw.mQ, and names that
 * match nothing are passed to s.OU for an awaited result. gih goes through the parts in hkz.hix
 * and copies each part's payload into an output stream, then writes the message-id files, makes
 * one hkz.t call and logs every hkz.hiy entry. gig holds only the fields of a third machine that
 * returns a JwP.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
namespace alviVia
{
	abstract partial class JJw : hi, Jeu, Jgh

	{
		private sealed partial class gWZ : IAsyncStateMachine
		{
			/// <summary>
			/// Finds the option by testing hkw.mQ against one name after another; the first match
			/// wins. When hkw.mx() is true, the branch puts the current value into result;
			/// otherwise it stores a value parsed from hkw. Only the final fallback can suspend.
			/// </summary>
			void IAsyncStateMachine.MoveNext()
			{
				// State 0 means the machine is resuming after the s.OU await; any other value
				// starts the dispatch from the beginning.
				int num = Y;
				string result = "";
				try
				{
					if (num == 0)
					{
						// The stored awaiter is copied and its field cleared, and the state is set
						// back to -1 before GetResult, so a fault from GetResult ends in the catch
						// block below.
						TaskAwaiter<string> awaiter = hky;
						hky = default(TaskAwaiter<string>);
						num = (Y = -1);
						P = awaiter.GetResult();
						result = P;
					}
					else if (hkw.mQ("BufferRequest"))
					{
						// Every get branch ends with ?? "" so result is never null; a null string
						// setting reads back as "".
						if (hkw.mx())
						{
							result = (s.hjl.ToString() ?? "");
						}
						else
						{
							s.hjl = hkw.mh();
						}
					}
					else if (hkw.mQ("UseStatusCodeOnly"))
					{
						if (hkw.mx())
						{
							result = (s.TFd.ToString() ?? "");
						}
						else
						{
							s.TFd = hkw.mh();
						}
					}
					else if (hkw.mQ("WarnOnReceiptFailure"))
					{
						if (hkw.mx())
						{
							result = (s.hjm.ToString() ?? "");
						}
						else
						{
							s.hjm = hkw.mh();
						}
					}
					else if (hkw.mQ("TempPath"))
					{
						if (hkw.mx())
						{
							result = (s.tf ?? "");
						}
						else
						{
							s.tf = hkw.mp();
						}
					}
					else if (hkw.mQ("LogOptions"))
					{
						if (hkw.mx())
						{
							result = s.GB();
						}
						else
						{
							// The value is lowered with the invariant culture, so mixed-case input
							// gives the same value whatever the current culture is.
							s.vl(hkw.mp().ToLower(CultureInfo.InvariantCulture));
						}
					}
					else if (hkw.mQ("PullMessageId"))
					{
						// PullMessageId has only a read path, so a write is silently ignored and
						// result stays "".
						if (hkw.mx())
						{
							result = s.BR();
						}
					}
					else if (hkw.mQ("CompressXmlPayloads"))
					{
						if (hkw.mx())
						{
							result = (s.Bl().ToString() ?? "");
						}
						else
						{
							s.OS(hkw.mh());
						}
					}
					else if (hkw.mQ("DetectDuplicates"))
					{
						if (hkw.mx())
						{
							result = (s.hii.ToString() ?? "");
						}
						else
						{
							s.hii = hkw.mh();
						}
					}
					else if (hkw.mQ("CloseStreamAfterProcessing"))
					{
						if (hkw.mx())
						{
							result = (s.hjf.ToString() ?? "");
						}
						else
						{
							s.hjf = hkw.mh();
						}
					}
					else if (hkw.mQ("IdRight"))
					{
						if (hkw.mx())
						{
							result = (s.r ?? "");
						}
						else
						{
							s.r = hkw.mp();
						}
					}
					else if (hkw.mQ("LogLevel"))
					{
						if (hkw.mx())
						{
							result = (s.hjh.ToString() ?? "");
						}
						else
						{
							s.cl(hkw.mZ());
						}
					}
					else if (hkw.mQ("RequireEncryption"))
					{
						if (hkw.mx())
						{
							result = (s.Q.ToString() ?? "");
						}
						else
						{
							s.OI(hkw.mh());
						}
					}
					else if (hkw.mQ("RequireSignature"))
					{
						if (hkw.mx())
						{
							result = (s.hjn.ToString() ?? "");
						}
						else
						{
							s.OK(hkw.mh());
						}
					}
					else if (hkw.mQ("UseNonce"))
					{
						if (hkw.mx())
						{
							result = (s.hjp.ToString() ?? "");
						}
						else
						{
							s.Or(hkw.mh());
						}
					}
					else if (hkw.mQ("FilenameProperty"))
					{
						if (hkw.mx())
						{
							result = (s.tq ?? "");
						}
						else
						{
							s.tq = hkw.mJ();
						}
					}
					else if (hkw.mQ("MessageType"))
					{
						// MessageType also has only a read path; writes fall through with an empty
						// result.
						if (hkw.mx())
						{
							result = (s.hjq.ToString() ?? "");
						}
					}
					else if (hkw.mQ("AttachXMLFiles"))
					{
						if (hkw.mx())
						{
							result = (s.wf().ToString() ?? "");
						}
						else
						{
							s.lI(hkw.mh());
						}
					}
					else if (hkw.mQ("AllowWarnings"))
					{
						if (hkw.mx())
						{
							result = (s.wh().ToString() ?? "");
						}
						else
						{
							s.lK(hkw.mh());
						}
					}
					else if (hkw.mQ("FromIdCount"))
					{
						if (hkw.mx())
						{
							// FromIdCount, FromId and FromIdType all act on the collection
							// returned by s.Gp(), and the ToId names act on s.GR() in the same
							// way.
							result = (s.Gp().j().ToString() ?? "");
						}
						else
						{
							s.Gp().q(hkw.mZ());
						}
					}
					else if (hkw.mQ("FromId"))
					{
						// The index is taken from hkw before the get/set check, so a read and a
						// write each consume it the same way.
						R = hkw.mG();
						if (hkw.mx())
						{
							result = (s.Gp().C(R) ?? "");
						}
						else
						{
							s.Gp().Y(R, hkw.mp());
						}
					}
					else if (hkw.mQ("FromIdType"))
					{
						G = hkw.mG();
						if (hkw.mx())
						{
							result = (s.Gp().o(G) ?? "");
						}
						else
						{
							s.Gp().w(G, hkw.mp());
						}
					}
					else if (hkw.mQ("ToIdCount"))
					{
						if (hkw.mx())
						{
							result = (s.GR().j().ToString() ?? "");
						}
						else
						{
							s.GR().q(hkw.mZ());
						}
					}
					else if (hkw.mQ("ToId"))
					{
						X = hkw.mG();
						if (hkw.mx())
						{
							result = (s.GR().C(X) ?? "");
						}
						else
						{
							s.GR().Y(X, hkw.mp());
						}
					}
					else if (hkw.mQ("ToIdType"))
					{
						B = hkw.mG();
						if (hkw.mx())
						{
							result = (s.GR().o(B) ?? "");
						}
						else
						{
							s.GR().w(B, hkw.mp());
						}
					}
					else if (hkw.mQ("agreementRefPMode"))
					{
						if (hkw.mx())
						{
							result = (s.wi() ?? "");
						}
						else
						{
							s.lb(hkw.mp());
						}
					}
					else if (hkw.mQ("agreementRefType"))
					{
						if (hkw.mx())
						{
							result = (s.wO() ?? "");
						}
						else
						{
							s.lv(hkw.mp());
						}
					}
					else if (hkw.mQ("RSAHashAlgorithm") || hkw.mQ("OAEPRSAHashAlgorithm"))
					{
						// Two option names reach this branch, so RSAHashAlgorithm and
						// OAEPRSAHashAlgorithm read and write the same setting; the MGF1 pair
						// below works the same way.
						if (hkw.mx())
						{
							result = (s.Ge() ?? "");
						}
						else
						{
							s.vK(hkw.mp());
						}
					}
					else if (hkw.mQ("MGF1HashAlgorithm") || hkw.mQ("OAEPMGF1HashAlgorithm"))
					{
						if (hkw.mx())
						{
							result = (s.GJ() ?? "");
						}
						else
						{
							s.vW(hkw.mp());
						}
					}
					else if (hkw.mQ("OAEPParams"))
					{
						if (hkw.mx())
						{
							result = (s.GQ() ?? "");
						}
						else
						{
							s.vg(hkw.mp());
						}
					}
					else if (hkw.mQ("SigningSecurityTokenFormat"))
					{
						if (hkw.mx())
						{
							result = (s.GG().ToString() ?? "");
						}
						else
						{
							s.vb(hkw.mZ());
						}
					}
					else if (hkw.mQ("EncryptionSecurityTokenFormat"))
					{
						if (hkw.mx())
						{
							result = (s.Gw().ToString() ?? "");
						}
						else
						{
							s.vv(hkw.mZ());
						}
					}
					else if (hkw.mQ("BuildInclusiveNamespaces"))
					{
						if (hkw.mx())
						{
							result = (s.GM().ToString() ?? "");
						}
						else
						{
							s.z(hkw.mh());
						}
					}
					else if (hkw.mQ("TransformReceipt"))
					{
						if (hkw.mx())
						{
							result = (s.z().ToString() ?? "");
						}
						else
						{
							s.P(hkw.mh());
						}
					}
					else if (hkw.mQ("EBPrefix"))
					{
						if (hkw.mx())
						{
							result = (s.BT() ?? "");
						}
						else
						{
							s.Ov(hkw.mp());
						}
					}
					else if (hkw.mQ("SOAPPrefix"))
					{
						if (hkw.mx())
						{
							result = (s.Bf() ?? "");
						}
						else
						{
							s.Ol(hkw.mp());
						}
					}
					else if (hkw.mQ("normalizeIssuerSubject"))
					{
						if (hkw.mx())
						{
							result = (s.u().ToString() ?? "");
						}
						else
						{
							s.M(hkw.mh());
						}
					}
					else if (hkw.mQ("EDIDataPartId"))
					{
						a = hkw.mG();
						// The index selects an entry of s.hix cast to JeP. If the entry is null,
						// nothing is read or written and result stays "".
						d = (JeP)s.hix[a];
						if (d != null)
						{
							if (hkw.mx())
							{
								result = d.P();
							}
							else
							{
								d.aN(hkw.mJ());
							}
						}
						// d is cleared so the field does not keep the part after the call.
						d = null;
					}
					else if (hkw.mQ("ForceSigningCert"))
					{
						if (hkw.mx())
						{
							result = (s.ws().ToString() ?? "");
						}
						else
						{
							s.lW(hkw.mh());
						}
					}
					else if (hkw.mQ("ReferenceHashAlgorithm"))
					{
						if (hkw.mx())
						{
							result = (s.wp() ?? "");
						}
						else
						{
							s.lg(hkw.mp());
						}
					}
					else if (hkw.mQ("KeyEncryptionAlgorithm"))
					{
						if (hkw.mx())
						{
							result = (s.wR() ?? "");
						}
						else
						{
							s.ly(hkw.mp());
						}
					}
					else if (hkw.mQ("KeyAgreementMethod"))
					{
						if (hkw.mx())
						{
							result = (s.wl() ?? "");
						}
						else
						{
							s.lr(hkw.mp());
						}
					}
					else if (hkw.mQ("KeyDerivationMethod"))
					{
						if (hkw.mx())
						{
							result = (s.wV() ?? "");
						}
						else
						{
							s.lU(hkw.mp());
						}
					}
					else if (hkw.mQ("KeyDerivationConcatKDFDigestMethod"))
					{
						if (hkw.mx())
						{
							result = (s.wu() ?? "");
						}
						else
						{
							s.lf(hkw.mp());
						}
					}
					else if (hkw.mQ("QuoteFilename"))
					{
						if (hkw.mx())
						{
							result = (s.V().ToString() ?? "");
						}
						else
						{
							s.D(hkw.mh());
						}
					}
					else if (hkw.mQ("WsseHeaderPayloadNodesCount"))
					{
						if (hkw.mx())
						{
							result = (s.R().ToString() ?? "");
						}
						else
						{
							s.t(hkw.mZ());
						}
					}
					else if (hkw.mQ("WsseHeaderPayloadNode"))
					{
						m = hkw.mG();
						if (hkw.mx())
						{
							result = (s.H(m) ?? "");
						}
						else
						{
							s.S(m, hkw.mp());
						}
					}
					else if (hkw.mQ("PullRefToMessageId"))
					{
						if (hkw.mx())
						{
							result = (s.w() ?? "");
						}
						else
						{
							s.S(hkw.mp());
						}
					}
					else if (hkw.mQ("PullConversationId"))
					{
						if (hkw.mx())
						{
							result = (s.B() ?? "");
						}
						else
						{
							s.g(hkw.mp());
						}
					}
					else if (hkw.mQ("PullAgreementRef"))
					{
						if (hkw.mx())
						{
							result = (s.D() ?? "");
						}
						else
						{
							s.q(hkw.mp());
						}
					}
					else if (hkw.mQ("PullService"))
					{
						if (hkw.mx())
						{
							result = (s.k() ?? "");
						}
						else
						{
							s.a(hkw.mp());
						}
					}
					else if (hkw.mQ("PullServiceType"))
					{
						if (hkw.mx())
						{
							result = (s.i() ?? "");
						}
						else
						{
							s.E(hkw.mp());
						}
					}
					else if (hkw.mQ("PullAction"))
					{
						if (hkw.mx())
						{
							result = (s.n() ?? "");
						}
						else
						{
							s.X(hkw.mp());
						}
					}
					else if (hkw.mQ("ContentTransferEncoding"))
					{
						if (hkw.mx())
						{
							result = (s.M().ToString() ?? "");
						}
						else
						{
							s.n(hkw.mZ());
						}
					}
					else if (hkw.mQ("SignerCACert"))
					{
						if (hkw.mx())
						{
							// SignerCACert is write-only here: a read always returns "".
							result = "";
						}
						else
						{
							hkx = hkw.mJ();
							// A value starting with "+" goes to JqY.KW with offset 1, and the
							// outcome is added to s.hkc without touching earlier entries. Any
							// other value clears s.hkc first. For example, "+A" then "+B" leaves
							// two entries, and a later "C" leaves just one.
							if (hkx.StartsWith("+", StringComparison.Ordinal))
							{
								s.hkc.Add(JqY.KW(hkx, 1));
							}
							else
							{
								s.hkc.Clear();
								s.hkc.Add(hkx);
							}
							hkx = null;
						}
					}
					else if (hkw.mQ("VerifySignerCertChain"))
					{
						if (hkw.mx())
						{
							result = (s.hkd.ToString() ?? "");
						}
						else
						{
							s.hkd = hkw.mh();
						}
					}
					else if (hkw.mQ("TTL"))
					{
						if (hkw.mx())
						{
							result = (s.hke.ToString() ?? "");
						}
						else
						{
							s.hke = hkw.mZ();
						}
					}
					else if (hkw.mQ("signTTL"))
					{
						if (hkw.mx())
						{
							result = (s.hkf.ToString() ?? "");
						}
						else
						{
							s.hkf = hkw.mh();
						}
					}
					else if (hkw.mQ("DebugSymmetricKey"))
					{
						// This branch has no mx check: both a read and a write append
						// "DebugSymmetricKey=" plus the value from hkw.mp() to s.hkj, and result
						// stays "".
						s.hkj.Add("DebugSymmetricKey=" + hkw.mp());
					}
					else if (hkw.mQ("EnableSendingSoap"))
					{
						if (hkw.mx())
						{
							result = (s.hkg.ToString() ?? "");
						}
						else
						{
							s.hkg = hkw.mh();
						}
					}
					else if (hkw.mQ("EnableTokenReferenceTokenType"))
					{
						if (hkw.mx())
						{
							result = (s.hki.ToString() ?? "");
						}
						else
						{
							s.hki = hkw.mh();
						}
					}
					else if (hkw.mQ("UseTransformedXMLAttachment"))
					{
						if (hkw.mx())
						{
							result = (s.Z.ToString() ?? "");
						}
						else
						{
							s.Z = hkw.mh();
						}
					}
					else if (hkw.mQ("FireEDILogInEvent") || hkw.mQ("WriteLogFilesToEvent"))
					{
						// FireEDILogInEvent and WriteLogFilesToEvent are two names for the same
						// s.hkh setting.
						if (hkw.mx())
						{
							result = (s.hkh.ToString() ?? "");
						}
						else
						{
							s.hkh = hkw.mh();
						}
					}
					else
					{
						// Names not handled above are passed to s.OU. If that task is not yet
						// complete, state 0 and the awaiter are saved and the method returns; the
						// builder later calls MoveNext again, which takes the num == 0 path.
						TaskAwaiter<string> awaiter = s.OU(hkw).GetAwaiter();
						if (!awaiter.IsCompleted)
						{
							num = (Y = 0);
							hky = awaiter;
							gWZ stateMachine = this;
							k.AwaitUnsafeOnCompleted(ref awaiter, ref stateMachine);
							return;
						}
						P = awaiter.GetResult();
						result = P;
					}
				}
				catch (Exception exception)
				{
					// A fault in any branch puts the machine in state -2 and faults the builder's
					// task rather than throwing to the caller.
					Y = -2;
					k.SetException(exception);
					return;
				}
				Y = -2;
				k.SetResult(result);
			}

			/// <summary>
			/// Left empty; the machine is resumed through the builder, not through this method.
			/// </summary>
			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine A_1)
			{
			}
		}

		private sealed class gih : IAsyncStateMachine
		{
			/// <summary>
			/// State field: -1 running, 0 waiting for a part, 1 for a read, 2 for a write, 3 to 5
			/// for the three message-id files, 6 for the hkz.t call, -2 done.
			/// </summary>
			public int k;

			public AsyncTaskMethodBuilder s;

			public JJw hkz;

			/// <summary>
			/// Index into hkz.hix of the part now being handled; it survives suspensions so a
			/// resumed run continues with the same part.
			/// </summary>
			private int P;

			private JeP I;

			/// <summary>
			/// The value of I.dt() taken before the copy and handed back through I.ag after it.
			/// </summary>
			private bool W;

			/// <summary>
			/// True only when this machine created t, which the finally block then closes; streams
			/// already supplied by the part are left open.
			/// </summary>
			private bool E;

			private JaJ t;

			/// <summary>
			/// True when t is the in-memory Jae, whose contents are then passed to I.M after the
			/// copy.
			/// </summary>
			private bool O;

			private string hla;

			private Jox j;

			private string f;

			private byte[] hlb;

			private string e;

			private JMq A;

			private JMv v;

			private JaJ i;

			/// <summary>
			/// Copy buffer of 4096 bytes, allocated by OpenPayload for each referenced part.
			/// </summary>
			private byte[] F;

			private JMq hlc;

			private JfL hld;

			private Exception hle;

			/// <summary>
			/// Byte count from the last read. A value of zero or less, including the 0 left after a
			/// swallowed read error, ends the copy loop.
			/// </summary>
			private int G;

			private int hlf;

			private Jqo hlg;

			private IOException hlh;

			private IOException hli;

			private int a;

			private int U;

			private int D;

			private string hlj;

			private JoP hlk;

			private int V;

			private TaskAwaiter<JMq> x;

			/// <summary>
			/// Shared by the read await (state 1) and the three message-id awaits (states 3 to 5);
			/// only one of them is pending at any time.
			/// </summary>
			private TaskAwaiter<int> hll;

			/// <summary>
			/// Shared by the write await (state 2) and the hkz.t await (state 6).
			/// </summary>
			private TaskAwaiter b;

			void IAsyncStateMachine.MoveNext()
			{
				int num = k;
				gih stateMachine;
				try
				{
					// States -1 to 2 all belong to the part loop, so only those states enter it;
					// states 3 to 6 skip straight to their own steps below.
					if (num < 3)
					{
						if (num < 0)
						{
							// The part index is reset only on a fresh start and never on
							// resumption.
							P = 0;
						}
						// A resumed run (num >= 0) re-enters the loop body without testing hkz.hje
						// or the count again, so the suspended part is always finished.
						while (num >= 0 || (hkz.hje && P < hkz.hix.Count))
						{
							if (num < 0)
							{
								I = (JeP)hkz.hix[P];
								W = I.dt();
								E = false;
								t = I.i();
							}
							try
							{
								try
								{
									TaskAwaiter<JMq> partAwaiter;
									bool copyPayload = num > 0;
									if (num < 0)
									{
										// With no output stream on the part and a hkz.Bp() value
										// that fails the JqY.bL test, a path is built from hkz.x,
										// I.k() and "edi.data". The path is recorded on the part
										// with I.q and opened as a Jad that this machine owns.
										if (t == null && !JqY.bL(hkz.Bp()))
										{
											j = new Jox(hkz.x);
											j.fd();
											f = AsyncAs2ReceiverEngine.V(hkz.x, I.k(), "edi.data");
											I.q(f);
											t = new Jad(f);
											E = true;
											j = null;
											f = null;
										}
										O = false;
										// Otherwise an in-memory Jae is used, and O marks that its
										// bytes must go back to the part at the end.
										if (t == null)
										{
											t = new Jae();
											E = true;
											O = true;
										}
										hla = I.P();
										// An href that fails the JqY.bL test and does not start
										// with "#" names another part; an empty or "#"-prefixed
										// href takes the bytes from hkz.hjt.EL() and writes them
										// in one call, with no copy loop.
										if (JqY.bL(hla) || hla.StartsWith("#", StringComparison.Ordinal))
										{
											hlb = hkz.hjt.EL();
											t.Wr(hlb);
											hlb = null;
										}
										else
										{
											e = hla;
											if (hla.StartsWith("cid:", StringComparison.Ordinal))
											{
												// 4 is the length of "cid:", so the scheme prefix is
												// handled before the part lookup.
												e = JqY.KW(hla, 4);
											}
											partAwaiter = hkz.hjt.gw(e).GetAwaiter();
											if (!partAwaiter.IsCompleted)
											{
												num = (k = 0);
												x = partAwaiter;
												stateMachine = this;
												s.AwaitUnsafeOnCompleted(ref partAwaiter, ref stateMachine);
												return;
											}
											hlc = partAwaiter.GetResult();
											OpenPayload();
											copyPayload = true;
										}
									}
									else if (num == 0)
									{
										// Resume path for state 0: it opens the part that was
										// fetched and goes on into the copy loop.
										partAwaiter = x;
										x = default(TaskAwaiter<JMq>);
										num = (k = -1);
										hlc = partAwaiter.GetResult();
										OpenPayload();
										copyPayload = true;
									}
									if (copyPayload)
									{
										while (true)
										{
											TaskAwaiter writeAwaiter;
											// On resume after a write (state 2), the write is
											// completed and the loop goes on to the next read.
											if (num == 2)
											{
												writeAwaiter = b;
												b = default(TaskAwaiter);
												num = (k = -1);
												writeAwaiter.GetResult();
												continue;
											}
											if (num != 1)
											{
												// G is reset before each new read, so a read that
												// throws a swallowed error leaves G at 0 and stops
												// the copy.
												G = 0;
											}
											try
											{
												TaskAwaiter<int> readAwaiter;
												if (num == 1)
												{
													readAwaiter = hll;
													hll = default(TaskAwaiter<int>);
													num = (k = -1);
												}
												else
												{
													readAwaiter = i.WG(F).GetAwaiter();
													if (!readAwaiter.IsCompleted)
													{
														num = (k = 1);
														hll = readAwaiter;
														stateMachine = this;
														s.AwaitUnsafeOnCompleted(ref readAwaiter, ref stateMachine);
														return;
													}
												}
												hlf = readAwaiter.GetResult();
												G = hlf;
											}
											catch (Jqo readError)
											{
												hlg = readError;
												// Read errors with codes 101 or 102 are passed to
												// hkz.wc() and end this part's copy; every other Jqo
												// is thrown again.
												if (hlg.n() == 102 || hlg.n() == 101)
												{
													hkz.wc();
												}
												else
												{
													throw hlg;
												}
											}
											if (!(G > 0))
											{
												break;
											}
											// Only the G bytes just read are written, starting at
											// offset 0 of the buffer.
											writeAwaiter = t.Al(F, 0, G).GetAwaiter();
											if (!writeAwaiter.IsCompleted)
											{
												num = (k = 2);
												b = writeAwaiter;
												stateMachine = this;
												s.AwaitUnsafeOnCompleted(ref writeAwaiter, ref stateMachine);
												return;
											}
											writeAwaiter.GetResult();
										}
										// The per-part stream and buffer references are dropped
										// once the copy finishes.
										e = null;
										A = null;
										v = null;
										i = null;
										F = null;
									}
									if (O)
									{
										I.M(((Jae)t).i());
									}
									I.ag(W);
									hla = null;
								}
								catch (IOException ex2)
								{
									hlh = ex2;
									// An IOException is first logged through hkz.j and then raised
									// again as a Jqo with code 774 and the same text.
									hkz.j(0, "Error writing to stream: " + Jqo.B(hlh));
									throw new Jqo(hlh, 774, "Error writing to stream: " + Jqo.B(hlh));
								}
							}
							finally
							{
								// The finally block also runs when the method returns to await.
								// The num < 0 test keeps the stream open while suspended in states
								// 0 to 2, so it is closed only once the part is finished. Errors
								// on close are logged and not rethrown.
								if (num < 0 && E && t != null)
								{
									try
									{
										t.QN();
									}
									catch (IOException ex3)
									{
										hli = ex3;
										hkz.j(0, "Error closing stream: " + Jqo.B(hli));
									}
								}
							}
							I = null;
							t = null;
							P++;
						}
					}
					// Each of the three message-id writes needs hkz.hii set and its own field
					// (hil, hio or tt) to fail the JqY.bL test. A nonzero result from hkz.o is
					// only logged and does not stop the run.
					if (num == 3 || (num < 0 && hkz.hii && !JqY.bL(hkz.hil)))
					{
						TaskAwaiter<int> awaiter2;
						if (num == 3)
						{
							awaiter2 = hll;
							hll = default(TaskAwaiter<int>);
							num = (k = -1);
						}
						else
						{
							awaiter2 = hkz.o(true, "messageId", hkz.hjt.ES()).GetAwaiter();
							if (!awaiter2.IsCompleted)
							{
								num = (k = 3);
								hll = awaiter2;
								stateMachine = this;
								s.AwaitUnsafeOnCompleted(ref awaiter2, ref stateMachine);
								return;
							}
						}
						a = awaiter2.GetResult();
						if (a != 0)
						{
							hkz.j(0, "Creation of message id file failed for: " + hkz.hil);
						}
					}
					if (num == 4 || (num < 0 && hkz.hii && !JqY.bL(hkz.hio)))
					{
						TaskAwaiter<int> awaiter3;
						if (num == 4)
						{
							awaiter3 = hll;
							hll = default(TaskAwaiter<int>);
							num = (k = -1);
						}
						else
						{
							awaiter3 = hkz.o(true, "pullMessageId", hkz.hjt.ES()).GetAwaiter();
							if (!awaiter3.IsCompleted)
							{
								num = (k = 4);
								hll = awaiter3;
								stateMachine = this;
								s.AwaitUnsafeOnCompleted(ref awaiter3, ref stateMachine);
								return;
							}
						}
						U = awaiter3.GetResult();
						if (U != 0)
						{
							hkz.j(0, "Creation of message id file failed for: " + hkz.hio);
						}
					}
					if (num == 5 || (num < 0 && hkz.hii && !JqY.bL(hkz.tt)))
					{
						TaskAwaiter<int> awaiter4;
						if (num == 5)
						{
							awaiter4 = hll;
							hll = default(TaskAwaiter<int>);
							num = (k = -1);
						}
						else
						{
							awaiter4 = hkz.o(true, "receiptMessageId", hkz.hjt.ES()).GetAwaiter();
							if (!awaiter4.IsCompleted)
							{
								num = (k = 5);
								hll = awaiter4;
								stateMachine = this;
								s.AwaitUnsafeOnCompleted(ref awaiter4, ref stateMachine);
								return;
							}
						}
						D = awaiter4.GetResult();
						if (D != 0)
						{
							hkz.j(0, "Creation of message id file failed for: " + hkz.tt);
						}
					}
					// This step runs when hkz.hje is set, hkz.hik is not 2, and hkz.hiz is either
					// null or returns true from q(). It fills a new JoP from hkz.hjt and passes
					// hkz.hil, the hjt.ES() value and hlk.F() to hkz.t.
					if (num == 6 || (num < 0 && hkz.hje && hkz.hik != 2 && (hkz.hiz == null || hkz.hiz.q())))
					{
						TaskAwaiter awaiter5;
						if (num == 6)
						{
							awaiter5 = b;
							b = default(TaskAwaiter);
							num = (k = -1);
						}
						else
						{
							hlj = hkz.hjt.ES();
							hlk = new JoP();
							hkz.hjt.pg(hlk);
							awaiter5 = hkz.t(hkz.hil, hlj, hlk.F()).GetAwaiter();
							if (!awaiter5.IsCompleted)
							{
								num = (k = 6);
								b = awaiter5;
								stateMachine = this;
								s.AwaitUnsafeOnCompleted(ref awaiter5, ref stateMachine);
								return;
							}
						}
						awaiter5.GetResult();
						hlj = null;
						hlk = null;
					}
					// Finally, each hkz.hiy entry is logged in order through its ToString.
					V = 0;
					while (V < hkz.hiy.Count)
					{
						hkz.j(0, hkz.hiy[V].ToString());
						V++;
					}
				}
				catch (Exception exception)
				{
					k = -2;
					s.SetException(exception);
					return;
				}
				k = -2;
				s.SetResult();
			}

			/// <summary>
			/// Opens the payload of the part fetched by gw. It is shared by the immediate and
			/// resumed paths, and it leaves i as the stream to read and F as the buffer.
			/// </summary>
			private void OpenPayload()
			{
				A = hlc;
				hlc = null;
				if (A == null)
				{
					// A lookup that returns null means the href names no part, which fails with
					// code 1204.
					throw new Jqo(1204, "Cannot find part href: " + hla);
				}
				v = A.eK();
				v.M();
				i = v.V();
				if (!JqY.bL(I.t()))
				{
					// A non-empty compression value on the part must pass JqY.KQ against
					// "application/gzip", or code 1220 is thrown; a compressed part also needs
					// I.w(), or code 1245 is thrown.
					if (!JqY.KQ(I.t(), "application/gzip"))
					{
						throw new Jqo(1220, "Unsupported compression type: " + I.t());
					}
					if (JqY.bL(I.w()))
					{
						throw new Jqo(1245, "MIME type of the payload is required.");
					}
					try
					{
						hld = new JfL(i);
						hld.C("");
						i = hld;
						hld = null;
					}
					catch (Exception ex)
					{
						// If wrapping in JfL fails, the exception is kept in hle, hkz.wc() is
						// called, and reading goes on from the unwrapped stream.
						hle = ex;
						hkz.wc();
					}
				}
				F = new byte[4096];
			}

			void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine A_1)
			{
			}
		}

		private sealed partial class gig : IAsyncStateMachine
		{
			/// <summary>
			/// State field of this machine, following the same codes as the other two.
			/// </summary>
			public int s;

			/// <summary>
			/// Builder whose task yields the JwP result.
			/// </summary>
			public AsyncTaskMethodBuilder<JwP> hlm;

			public string I;

			public string U;

			public string b;

			public bool O;

			public bool x;

			public JJw A;

			private og v;

			private string hln;

			private int c;

			private string S;

			private JwP P;

			private string C;

			private int hlo;

			private Exception j;

			private string Y;

			private og hlp;

			private Jae E;

			private string N;

			private string w;

			private int hlq;

			private string hlr;

			private TaskAwaiter hls;
		}
	}
}
