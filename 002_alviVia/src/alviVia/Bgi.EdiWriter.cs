/*
 * Builds an EDI document one segment at a time and sends each encoded piece to the output stream,
 * when there is one, and to the peer through FireOutput. base.M() picks the branch: X12, EDIFACT,
 * HL7 or a JSON form. Callers open levels in order with ww (interchange), it (functional group)
 * and wg (transaction), then fill segments with E, the element and component methods and the loop
 * methods, and close levels with iB, ic and iV. Closing an outer level first closes any inner one
 * still open. Only one segment is pending at a time, and it is encoded when the next segment,
 * loop, level change or flush forces it out. The helper from JL() builds headers and trailers, and
 * the object from JU() holds the delimiters.
 */
using System;

namespace alviVia
{
    /// <summary>
    ///  Writes EDI documents segment by segment and passes the output to its peer.
    /// </summary>
    class Bgi : BdL
    {
        #region internal fields
        /// <summary>
        /// Segment terminator selector: 0 adds nothing, 1 adds "\r", 2 adds "\n" and any other
        /// nonzero value adds "\r\n". It can only be changed while no interchange is open.
        /// </summary>
        private int m_iSegmentSuffix;
        /// <summary>
        /// Only 0, 1 or 2 are kept, because P turns anything else into 0. With 0, an existing
        /// target file is an error in PrepareOutput. With 2, the file stream is created with BSC's
        /// second argument set to true.
        /// </summary>
        private int m_iFileWriteMode;
        /// <summary>
        /// Becomes true once the UNA text has been written for the current output target. Setting a
        /// new path through C or a new stream through wx clears it, so the next interchange writes
        /// UNA again.
        /// </summary>
        private bool m_bUNA_specified;
        /// <summary>
        /// Nesting level: 0 means nothing is open, 1 an interchange, 2 a functional group and 3 a
        /// transaction. The delimiter and suffix setters only act at 0.
        /// </summary>
        private int m_nState;
        /// <summary>
        /// Level that was open just before the current transaction began. It is 1 or 2, or 0 if wg
        /// ran with nothing open. iB returns to it unless TransactionOnly is set.
        /// </summary>
        private int m_iVolatileState;
        /// <summary>
        /// Functional groups started in the current interchange. iV uses it as the interchange
        /// trailer count unless it is zero.
        /// </summary>
        private int m_iFGCount;
        /// <summary>
        /// Transactions counted since the last group start, including raw ones written through we.
        /// Group and interchange trailers receive it.
        /// </summary>
        private int m_iTrnCount;
        /// <summary>
        /// Segments in the current transaction, counting the header when one is built and the
        /// trailer just before it is built.
        /// </summary>
        private int m_iSegCountInTransaction;
        /// <summary>
        /// Sequence number given to each segment that becomes current. ResetState restarts it at 0.
        /// </summary>
        private int m_iPdeCount;
        /// <summary>
        /// Zero-based position of the element now being written in the pending segment. iM moves it
        /// forward, ie moves it back, and C can skip it ahead.
        /// </summary>
        private int m_iCurrentElementIndex;
        /// <summary>
        /// Starts at -1 so that the pre-increment in wM writes the first component at index 0.
        /// </summary>
        private int m_iCurrentComponentIndex;
        /// <summary>
        /// Starts at -1 so that the pre-increment in wU writes the first subcomponent at index 0.
        /// Each new component resets it.
        /// </summary>
        private int m_iCurrentSubElementIndex;
        /// <summary>
        /// True between iD and the matching iM. The element index only advances when an element
        /// that was opened gets closed.
        /// </summary>
        private bool m_bCalledWriteStartElement;
        /// <summary>
        /// Stack of open loop IDs for the current transaction. wg creates a fresh one, and it is
        /// null after ResetAll.
        /// </summary>
        private Bha m_objCurLoops;
        /// <summary>
        /// The one segment waiting to be encoded. WriteCurrentSegment sets it to null after every
        /// attempt.
        /// </summary>
        private Bgd m_objCurrSegment;
        /// <summary>
        /// The interchange, group and transaction header segments are kept after being written so
        /// that the matching trailer builders can read them.
        /// </summary>
        private Bgd m_objInterchange;
        private Bgd m_objFunctionalGroup;
        private Bgd m_objTransactionHeader;
        /// <summary>
        /// Schema of the open transaction. It is null when k(id) found none or after the
        /// transaction closes, and E then writes generic segments.
        /// </summary>
        private BKY m_objCurSchema;
        private bool m_bIncludeUNA;
        private bool m_bTransactionOnly;
        private bool m_bIncludeEmptyElements;
        private bool m_bExpandQualifierValues;
        private string m_strUNH2ControllingAgency;
        private string m_sEncoding;
        private bool m_bFireValidationEvent;
        private bool m_bValidateFieldDataType;
        /// <summary>
        /// When true and there is neither a file path nor a stream, PrepareOutput creates no
        /// stream, so output reaches the peer only through wB.
        /// </summary>
        private bool m_bDataOK;
        private string m_strDefaultDateTime = "";
        /// <summary>
        /// Target file path; an empty string means no file.
        /// </summary>
        private string m_strData = "";
        /// <summary>
        /// Collects the bytes copied out of in-memory BSN streams; w() returns its contents.
        /// </summary>
        private edM m_objEdiBytes = new edM();
        private BSi m_objOutputStream = null;
        /// <summary>
        /// True when FlushOutput must close and drop the stream. That is the case for streams this
        /// class created, or for caller streams when CloseStreamAfterInterchange is set.
        /// </summary>
        private bool m_bClearOutputStream = false;
        private BiB m_objPeer = null;
        private exL m_objLoopInfo = null;
        private bool m_bCloseStreamAfterInterchange = false;

        /// <summary>
        /// Accepts any object as the peer but keeps it only if it is a BiB; otherwise errors,
        /// warnings and output go nowhere.
        /// </summary>
        public Bgi(Object peer, object data)
            : base(data)
        {
            if (peer != null && peer is BiB)
            {
                m_objPeer = (BiB)peer;
            }

            // ResetAll builds m_objLoopInfo from m_objPeer, so the peer must be stored before this
            // call. The defaults below are set afterwards.
            this.ResetAll();
            m_sEncoding = "ascii";

            m_bIncludeUNA = true;
            m_bTransactionOnly = false;
            m_bIncludeEmptyElements = true;
            m_bExpandQualifierValues = false;
            m_strUNH2ControllingAgency = "UN";

            m_bFireValidationEvent = false;
            m_bValidateFieldDataType = false;


            m_bCloseStreamAfterInterchange = false;

            m_bDataOK = false;
        }

        #endregion

        #region public methods

        /// <summary>
        /// When disable is true, FlushOutput closes every open level and flushes the stream. Any
        /// exception from that is swallowed.
        /// </summary>
        public override void Te(bool disable)
        {
            try
            {
                if (disable)
                {
                    FlushOutput();
                }
            }
            catch (Exception) { }
        }

        public bool t()
        {
            return m_bFireValidationEvent;
        }

        public void w(bool value)
        {
            m_bFireValidationEvent = value;
        }

        public bool i()
        {
            return m_bValidateFieldDataType;
        }

        public void g(bool value)
        {
            m_bValidateFieldDataType = value;
        }

        public int B()
        {
            return m_iFileWriteMode;
        }

        /// <summary>
        /// Out-of-range values fall back to 0 (no overwrite). For example, P(3) and P(-1) both
        /// leave the mode at 0.
        /// </summary>
        public void P(int value)
        {
            m_iFileWriteMode = value;
            if (m_iFileWriteMode < 0 || m_iFileWriteMode > 2) m_iFileWriteMode = 0;
        }

        public bool V()
        {
            return m_bTransactionOnly;
        }

        public void j(bool value)
        {
            m_bTransactionOnly = value;
        }

        public bool F()
        {
            return m_bIncludeEmptyElements;
        }

        public void M(bool value)
        {
            m_bIncludeEmptyElements = value;
        }

        public bool H()
        {
            return m_bExpandQualifierValues;
        }

        public void R(bool value)
        {
            m_bExpandQualifierValues = value;
        }

        #region basic properties

        /// <summary>
        /// Controlling agency of the message. (UN for UN/EDIFACT)
        /// </summary>
        public string D()
        {
            return m_strUNH2ControllingAgency;
        }

        public void n(string value)
        {
            m_strUNH2ControllingAgency = value;
        }

        /// <summary>
        /// Char encoding used to output the interchange.
        /// </summary>
        public string M()
        {
            return m_sEncoding;
        }

        public void V(string value)
        {
            m_sEncoding = value;
        }

        /// <summary>
        /// Output file for the EDI document to be created.
        /// </summary>
        public string S()
        {
            return m_strData;
        }

        /// <summary>
        /// A new target path means UNA has not been written to it yet.
        /// </summary>
        public void C(string value)
        {
            m_strData = value;
            m_bUNA_specified = false;
        }

        #endregion

        #region EDI output properties

        /// <summary>
        /// Suffix written after each segment.
        /// </summary>
        public int a()
        {
            return m_iSegmentSuffix;
        }

        /// <summary>
        /// Ignored once an interchange is open, so a suffix change cannot split one document into
        /// mixed terminators.
        /// </summary>
        public void a(int value)
        {
            if (m_nState == 0)
            {
                m_iSegmentSuffix = value;
            }
        }

        #region edifact placement properties

        /// <summary>
        /// Determines whether the control info segment (UNA) is written to the output.
        /// </summary>
        public bool k()
        {
            return m_bIncludeUNA;
        }

        public void B(bool value)
        {
            m_bIncludeUNA = value;
        }

        /// <summary>
        /// Sets the UNA-written flag directly. Passing true keeps ww from writing UNA until a new
        /// path or stream clears the flag.
        /// </summary>
        public void k(bool value)
        {
            m_bUNA_specified = value;
        }

        /// <summary>
        /// Forwards the flag to the standard helper: to BLM.F for X12 and to Bxz.j for the JSON
        /// form. For other standards, or when JL() is null, nothing happens.
        /// </summary>
        public void S(bool value)
        {
            if (base.M() == peerType.EdiX12 && this.JL() != null)
            {
                BLM objLoadedSchemaEntries = (BLM)this.JL();
                objLoadedSchemaEntries.F(value);

            }

            if (base.M() == peerType.EdiJson && this.JL() != null)
            {
                Bxz objLoadedSchemaEntries = (Bxz)this.JL();
                objLoadedSchemaEntries.j(value);
            }
        }

        #endregion
        #endregion

        // special properties
        public byte[] w()
        {
            // If the current stream is an in-memory BSN, its contents are copied into
            // m_objEdiBytes first, so bytes not yet flushed are included in the result.
            if (m_objOutputStream != null && m_objOutputStream is BSN)
            {
                m_objEdiBytes.B(((BSN)m_objOutputStream).B());
            }

            return m_objEdiBytes.Y();
        }

        public bool j()
        {
            return m_bCloseStreamAfterInterchange;
        }

        public void z(bool value)
        {
            m_bCloseStreamAfterInterchange = value;
        }

        public void wd(bool value)
        {
            m_bDataOK = value;
        }



        #endregion

        #region internal methods
        /// <summary>
        /// Full reset: counters, path, collected bytes and stream, which is closed.
        /// Delimiter-independent options such as encoding are kept.
        /// </summary>
        public void u()
        {
            ResetAll();
        }

        /// <summary>
        /// Writes the pending segment and calls Uv on the stream, but leaves every level open.
        /// IOException is converted through BLw.ng.
        /// </summary>
        public void z()
        {
            if (m_objCurrSegment != null)
            {
                WriteCurrentSegment();
            }

            if (m_objOutputStream != null)
            {
                try
                {
                    m_objOutputStream.Uv();
                }
                catch (System.IO.IOException ex)
                {
                    throw BLw.ng(ex);
                }

            }
        }

        /// <summary>
        /// This method starts the interchange. It writes the UNA and UNB segments for
        /// EDIFACT, and the ISA segment for X12.
        /// </summary>
        public void ww(string actType)
        {
            // Only ewr failures inside the try are reported through FireError. Those from wC run
            // before it and propagate unreported.
            BLe objBaseEdiTypeInfo = this.JL();
            ewr exc = null;

            // Close open transactions, functional groups and interchange, if any.
            // This will also send any output if specified, and clean things up.
            this.wC(0);
            if (base.M() == peerType.EdiJson)
            {
                // The JSON form keeps the helper's default date-time so that wP can stamp loop
                // entries with it.
                m_strDefaultDateTime = ((Bxz)objBaseEdiTypeInfo).x;
            }

            try
            {

                // PrepareOutput only acts at level 0, which wC(0) has just ensured, so the output
                // target is checked and opened once per interchange.
                PrepareOutput();

                if (!(base.M() == peerType.EdiX12))
                {
                    // The check is waived when the helper's pA() is positive. X12 is not checked
                    // at all.
                    if (JU().V() == 0 && m_iSegmentSuffix == 0 && !(objBaseEdiTypeInfo.pA() > 0))
                    {
                        // when the segment delimiter is empty, a suffix must be provided.
                        throw new ewr(1010, "Suffix is required when segment delimiter is empty.");
                    }
                }

                objBaseEdiTypeInfo.fl(actType);

                // UNA is written at most once per output target. WriteRaw also appends the segment
                // suffix after it.
                if (m_bIncludeUNA && !m_bUNA_specified)
                {
                    m_bUNA_specified = true;
                    WriteRaw(objBaseEdiTypeInfo.Jx());
                }

                // The level becomes 1 before the header is built, so that WriteCurrentSegment
                // later treats it as interchange-level.
                m_nState = 1;

                // An interchange header is created only when the helper's JZ() is true. It stays
                // pending until the next segment or level change forces it out.
                if (objBaseEdiTypeInfo.JZ())
                {
                    m_objInterchange = new Bgd();
                    objBaseEdiTypeInfo.fQ(m_objInterchange);
                    this.SetCurrentSegment(m_objInterchange);
                }

                m_iFGCount = 0;
            }
            catch (ewr e)
            {
                // The failure is stored, reported to the peer in finally, and then rethrown
                // unchanged after the block.
                exc = e;
            }
            finally
            {
                if (exc != null)
                {
                    FireError(exc.E(), exc.P());
                }
            }

            if (exc != null)
                throw exc;
        }

        /// <summary>
        /// Writes the GS segment if its an X12 document, or UNG segment if its an EDIFACT document.
        /// </summary>
        public void it()
        {
            ewr exc = null;
            BLe objBaseEdiTypeInfo = this.JL();
            // Any open transaction is closed first. A group already open at level 2 is closed as
            // well, since 2 is greater than 1, which ends the previous group before the new one.
            this.wC(1);

            try
            {

                PrepareOutput();
                // The pending segment is written unless it is an HL7 interchange header with no
                // elements. Such a header is lost when SetCurrentSegment replaces it below.
                if (m_objCurrSegment != null && (!(m_nState == 1 && base.M() == peerType.EdiHl7) || m_objCurrSegment.k() > 0))
                {
                    WriteCurrentSegment();
                }
                m_nState = 2;

                m_objFunctionalGroup = new Bgd();
                objBaseEdiTypeInfo.fK(m_objFunctionalGroup);
                this.SetCurrentSegment(m_objFunctionalGroup);


                // The transaction count restarts, so the group trailer only counts this group's
                // transactions.
                m_iTrnCount = 0;
                m_iFGCount++;
            }
            catch (ewr e)
            {
                exc = e;
            }
            finally
            {
                if (exc != null)
                {
                    FireError(exc.E(), exc.P());
                }
            }

            if (exc != null)
                throw exc;
        }

        /// <summary>
        /// Writes a new transaction, given the id.
        /// </summary>
        /// <param name="id"></param>
        public void wg(string id)
        {
            ewr exc = null;
            BLe objBaseEdiTypeInfo = this.JL();
            // Only an open transaction is closed; an open group or interchange stays, and the new
            // transaction nests in it.
            this.wC(2);

            try
            {

                PrepareOutput();

                if (m_objCurrSegment != null && (!(m_nState == 1 && base.M() == peerType.EdiHl7) || m_objCurrSegment.k() > 0))
                {
                    WriteCurrentSegment();
                }

                // A missing schema is reported with code 1005 but not thrown. Writing continues
                // with m_objCurSchema null, so E builds generic segments.
                m_objCurSchema = k(id);

                if (m_objCurSchema == null)
                {
                    string errMsg = "Could not find schema for transaction set " + id;
                    FireError(1005, errMsg);
                }

                // Records the level the transaction returns to when iB closes it.
                m_iVolatileState = m_nState;

                m_nState = 3;

                // When the helper builds a transaction header, the controlling agency from D() is
                // passed to the EDIFACT (Bxr.j) or X12 (BLM.BB) helper before QQ fills the header.
                // The header then counts as segment 1.
                if (objBaseEdiTypeInfo.pc())
                {
                    m_objTransactionHeader = new Bgd();
                    if (objBaseEdiTypeInfo.Jd() == peerType.EdiEdifact)
                    {
                        ((Bxr)objBaseEdiTypeInfo).j(D());
                    }
                    else if (objBaseEdiTypeInfo.Jd() == peerType.EdiX12)
                    {
                        ((BLM)objBaseEdiTypeInfo).BB(D());
                    }

                    objBaseEdiTypeInfo.QQ(m_objCurSchema, id, m_objTransactionHeader);
                    this.SetCurrentSegment(m_objTransactionHeader);
                    m_iSegCountInTransaction = 1;
                }
                else
                {
                    m_iSegCountInTransaction = 0;
                }


                m_iTrnCount++;


                // Each transaction starts with an empty loop stack.
                m_objCurLoops = new Bha();
            }
            catch (ewr e)
            {
                exc = e;
            }
            finally
            {
                if (exc != null)
                {
                    FireError(exc.E(), exc.P());
                }
            }

            if (exc != null)
                throw exc;
        }

        public void wO(string elementSeqName)
        {
            E(elementSeqName, null, null, false);
        }
        /// <summary>
        ///  This method creates a new segment, and places it in the m_objCurSegment
        ///  object, overriding the old one.
        /// </summary>
        /// <param name="elementSeqName"></param>
        public void E(string elementSeqName, string segmentName, string trackingNumber, bool ignoreState)
        {
            // TA1 is allowed only at interchange level (1). Any other segment needs an open
            // transaction unless ignoreState is true.
            if (elementSeqName.Equals("TA1"))
            {
                if (!(m_nState == 1))
                {
                    throw BLw.nn("Cannot create a new TA1 segment before creating a interchange first.");
                }
            }
            else if (m_nState != 3 && !ignoreState)
            {
                throw BLw.nn("Cannot create a new segment before creating a transaction first.");
            }

            if (m_objCurrSegment != null)
            {
                WriteCurrentSegment();
            }

            // The segment definition is looked up first in the transaction schema and then in the
            // standard-wide list from JL().fW. If both return null, BLw.ne throws.
            if (m_objCurSchema != null)
            {
                // standard
                BKC objSegment = m_objCurSchema.g(elementSeqName);

                if (objSegment == null)
                {

                    objSegment = this.JL().fW(elementSeqName);
                }

                if (objSegment == null)
                {
                    throw BLw.ne(elementSeqName);
                }

                Bgd objTransactionHeader = new Bgd();

                objTransactionHeader.j(objSegment);

                // segmentName and trackingNumber are applied only when BLw.n returns false for
                // them.
                if (!BLw.n(segmentName))
                {
                    objTransactionHeader.n(segmentName);
                }

                if (!BLw.n(trackingNumber))
                {
                    objTransactionHeader.k(trackingNumber);
                }

                this.SetCurrentSegment(objTransactionHeader);
            }
            else
            {
                // generic
                Bgd objTransactionHeader = new Bgd();
                // Without a schema, the segment is named segmentName, or elementSeqName when BLw.n
                // returns true for segmentName.
                objTransactionHeader.n(BLw.n(segmentName) ? elementSeqName : segmentName);

                if (!BLw.n(trackingNumber))
                {
                    objTransactionHeader.k(trackingNumber);
                }

                this.SetCurrentSegment(objTransactionHeader);
            }


            // Every segment created here counts toward the transaction trailer, TA1 and generic
            // segments included.
            m_iSegCountInTransaction++;
        }

        /// <summary>
        /// Writes the current segment out. Calling this method indicates that
        /// the current segment is completed.
        /// </summary>
        public void ii()
        {
            // Encodes the pending segment now instead of waiting for the next segment or level
            // change.
            WriteCurrentSegment();
        }

        /// <summary>
        /// Writes the SE segment in X12 or the UNT segment in EDIFACT.
        /// It also updates the control and segment count.
        /// </summary>
        public void iB()
        {
            WriteCurrentSegment();

            BLe objBaseEdiTypeInfo = this.JL();

            // Worked count: header 1, three E calls bring it to 4, and the increment here makes 5,
            // which includes the trailer itself and is passed to WG.
            if (m_nState == 3 && objBaseEdiTypeInfo.pb())
            {
                m_iSegCountInTransaction++;
                m_objCurrSegment = new Bgd();
                objBaseEdiTypeInfo.WG(m_objCurSchema, m_objTransactionHeader, m_objCurrSegment, m_iSegCountInTransaction);
                WriteCurrentSegment();
            }

            m_objCurSchema = null;
            m_objTransactionHeader = null;

            // With TransactionOnly, closing a transaction ends the document and flushes. Otherwise
            // the writer returns to the recorded outer level.
            if (V())
            {
                m_nState = 0;
                FlushOutput();
            }
            else
            {
                m_nState = m_iVolatileState;
            }
        }

        /// <summary>
        /// Writes the GE segment in X12 or the UNE segment in EDIFACT.
        /// It also updates the control and segment count.
        /// </summary>
        public void ic()
        {
            WriteCurrentSegment();

            // An open transaction is closed first, so its trailer comes before the group trailer.
            if (m_nState == 3)
            {
                iB();
            }
            // Thrown when no group is open once any transaction has been closed, including the
            // case where TransactionOnly dropped the level to 0.
            if (!(m_nState == 2))
            {
                throw BLw.nn("There is no open functional group");
            }

            BLe objBaseEdiTypeInfo = this.JL();

            // HL7 gets no group trailer here. In every case the group header reference is dropped.
            if (!(objBaseEdiTypeInfo.Jd() == peerType.EdiHl7))
            {
                m_objCurrSegment = new Bgd();
                objBaseEdiTypeInfo.QK(m_objFunctionalGroup, m_objCurrSegment, m_iTrnCount);
                WriteCurrentSegment();
            }

            m_nState = 1;
            m_objFunctionalGroup = null;
        }

        /// <summary>
        ///  Writes the IEA segment in X12 or the UNZ segment in EDIFACT.
        /// </summary>
        public void iV()
        {
            WriteCurrentSegment();

            // Inner levels close from the inside out. At level 3, a recorded outer level of 2
            // means ic closes both the transaction and the group.
            if (m_nState == 2)
            {
                ic();
            }
            else if (m_nState == 3)
            {
                if (m_iVolatileState == 2)
                {
                    ic();
                }
                else
                {
                    iB();
                }
            }


            BLe objBaseEdiTypeInfo = this.JL();
            if (m_nState == 1 && objBaseEdiTypeInfo.ps())
            {
                m_objCurrSegment = new Bgd();
                // The trailer count is the group count, or the transaction count when no group was
                // opened. Two groups give 2; no groups and three transactions give 3.
                objBaseEdiTypeInfo.QW(m_objInterchange, m_objCurrSegment, m_iFGCount == 0 ? m_iTrnCount : m_iFGCount);
                WriteCurrentSegment();
            }

            // FlushOutput runs after the level is 0, so its own wC(0) does nothing and it only
            // flushes and possibly closes the stream.
            m_nState = 0;
            m_objInterchange = null;
            FlushOutput();
        }


        /// <summary>
        /// Called after WriteStartElement, to place the component in the element.
        /// </summary>
        /// <param name="value"></param>
        public void S(string value, bool trimElement)
        {
            // With trimElement the value goes to the element just closed by iM. For example, after
            // an element at index 2 has been written, the index is 3, so trimming targets 2.
            int emementIndex = trimElement ? (m_iCurrentElementIndex - 1) : m_iCurrentElementIndex;
            Bdh objElem = null;

            // Create the element if it does not exist yet.
            if (emementIndex < m_objCurrSegment.k())
            {
                objElem = m_objCurrSegment.q(emementIndex);
            }

            // wk creates the element at that position when it is missing or beyond the segment's
            // current count, and q then fetches it.
            if (objElem == null)
            {
                m_objCurrSegment.wk(emementIndex);
                objElem = m_objCurrSegment.q(emementIndex);
            }

            objElem.a(value);
        }

        /// <summary>
        /// Starts a loop. All segments created after this call will be
        /// included in the loop, until WriteEndLoop is called.
        /// </summary>
        /// <param name="loopId"></param>
        public void wP(string loopId)
        {
            // Loops exist only inside a transaction.
            if (!(m_nState == 3))
            {
                throw BLw.nn("Cannot start a loop before creating a transaction first.");
            }

            if (m_objCurrSegment != null)
            {
                WriteCurrentSegment();
            }

            // The ID is pushed before any tag is written so that iF can close it in last-in,
            // first-out order.
            m_objCurLoops.Add(loopId);

            // For X12, a raw opening tag is written only when k(loopId, "*") is nonzero. WriteRaw
            // appends the segment suffix after the tag.
            if (base.M() == peerType.EdiX12 && k(loopId, "*") != 0)
            {
                string tmp = "<" + loopId + " type=\"Loop\">";
                WriteRaw(tmp);
            }

            // For the JSON form, the same test drives a sequence on m_objLoopInfo that records the
            // loop, stamped with the stored default date-time.
            if (base.M() == peerType.EdiJson && k(loopId, "*") != 0)
            {
                m_objLoopInfo.M();
                m_objLoopInfo.j(m_strDefaultDateTime, "Loop", 2);
                m_objLoopInfo.C(loopId);
                m_objLoopInfo.H();
            }
        }

        /// <summary>
        /// Ends a loop started by WriteStartLoop.
        /// </summary>
        public void iF()
        {
            // Fails when no loop has been started.
            if (m_objCurLoops.Count == 0)
            {
                throw BLw.nn("No loop need to end.");
            }

            if (m_objCurrSegment != null)
            {
                WriteCurrentSegment();
            }

            // The name from BSw.fx is used for the closing output, and the last stack entry is
            // removed.
            string strLoopName = (string)BSw.fx(m_objCurLoops);
            m_objCurLoops.RemoveAt(m_objCurLoops.Count - 1);
            if (base.M() == peerType.EdiX12 && k(strLoopName, "*") != 0)
            {
                WriteRaw("</" + strLoopName + ">");
            }

            if (base.M() == peerType.EdiJson && k(strLoopName, "*") != 0)
            {
                m_objLoopInfo.k();

                m_objLoopInfo.V();
            }
        }

        /// <summary>
        /// Writes an element in the current segment. If there is a start element
        /// that has not been ended with WriteEndElement yet, this element will be
        /// a sub element of that. Elements are created serially in a segment.
        /// </summary>
        /// <param name="value"></param>
        public void wj(string value)
        {
            // For example, at index 1 the value is stored at element 1 and the index moves to 2. A
            // start element still open is closed first, which moves the index past it.
            this.AssertCurrentSegment();
            iD();

            m_objCurrSegment.S(m_iCurrentElementIndex, value);

            this.iM();
        }

        /// <summary>
        /// Writes an empty element in the current segment.
        /// </summary>
        public void iH()
        {
            // Reserves the position without a value, so the next element lands one index later.
            this.AssertCurrentSegment();
            iD();
            this.iM();
        }

        /// <summary>
        /// Moves on to the next component of the current element.
        /// </summary>
        public void iN()
        {
            // Only moves the component position and restarts subcomponents. The next wM
            // pre-increments from the new value.
            this.AssertCurrentSegment();
            m_iCurrentComponentIndex++;
            m_iCurrentSubElementIndex = -1;
        }

        /// <summary>
        /// Starts an element. All element calls after this will be considered sub elements
        /// of this element. Calling this invalidates the WriteElement and WriteStartElement
        /// calls.
        /// </summary>
        public void iD()
        {
            this.AssertCurrentSegment();

            // An element still open is closed first, so the new element starts at the following
            // index.
            if (m_bCalledWriteStartElement)
            {
                this.iM();
            }

            // When the segment has a schema, the position must exist in it. Otherwise error 1010
            // names the index.
            Bxo objElem = m_objCurrSegment.ww(m_iCurrentElementIndex);
            if (objElem == null && m_objCurrSegment.j() != null)
            {
                throw new ewr(1010, "Transaction schema does not include a data element at position " + m_iCurrentElementIndex.ToString());
            }



            // Component and subcomponent positions restart at -1, so the first wM writes component
            // 0.
            m_iCurrentComponentIndex = -1;
            m_iCurrentSubElementIndex = -1;
            m_bCalledWriteStartElement = true;
        }

        /// <summary>
        /// Ends an element started by WriteStartElement.
        /// </summary>
        public void iM()
        {
            this.AssertCurrentSegment();
            // Only advances after an iD, so extra calls are harmless.
            if (m_bCalledWriteStartElement)
            {
                m_iCurrentElementIndex++;
                m_bCalledWriteStartElement = false;
            }
        }

        /// <summary>
        /// Repeats an element. The next WriteElement or WriteStartElement call will
        /// create a repeated element of the last element.
        /// </summary>
        public void ie()
        {
            this.AssertCurrentSegment();
            BLe objBaseEdiTypeInfo = this.JL();
            // Needs both a standard that supports repeats and a nonzero repetition character in
            // JU().
            if (!objBaseEdiTypeInfo.Jr())
            {
                throw new ewr(1010, "The current EDI standard/version does not support repeatable elements.");
            }

            if (JU().S() == 0)
            {
                throw new ewr(1010, "A RepeatDelimiter must be set before starting a new document if repeated elements are used.");
            }


            // If the element is still open, the index already points at it. Otherwise it steps
            // back to the element just closed. For example, wj("A") moves 0 to 1, ie moves back to
            // 0, and wj("B") writes the repeat at 0 and moves to 1 again.
            if (m_bCalledWriteStartElement)
            {
                // Element hasnt been written yet.    
            }
            else
            {
                m_iCurrentElementIndex--;
            }

            Bdh objElem = m_objCurrSegment.q(m_iCurrentElementIndex);
            // Bg is called on that element before its components restart at -1.
            objElem.Bg();

            m_iCurrentComponentIndex = -1;
            m_iCurrentSubElementIndex = -1;
        }

        /// <summary>
        /// Writes a component to the current element. Handles repeated elemetns
        /// </summary>
        /// <param name="value"></param>
        public void wM(string value)
        {
            this.AssertCurrentSegment();
            if (!m_bCalledWriteStartElement)
            {
                throw new ewr(1010, "StartElement must be called before calling WriteComponentString.");
            }

            // Pre-increment: after iD the first call writes component 0, the next writes component
            // 1, and so on. Each new component restarts subcomponents.
            m_objCurrSegment.S(m_iCurrentElementIndex, ++m_iCurrentComponentIndex, value);
            m_iCurrentSubElementIndex = -1;
        }

        /// <summary>
        /// Writes a subcomponent to the current component. Handles repeated elemetns
        /// </summary>
        /// <param name="value"></param>
        public void wU(string value)
        {
            this.AssertCurrentSegment();
            if (!m_bCalledWriteStartElement)
            {
                throw new ewr(1010, "StartElement must be called before calling WriteComponentString.");
            }

            // Writes into the component most recently written by wM, at the next subcomponent
            // position starting from 0.
            m_objCurrSegment.j(m_iCurrentElementIndex, m_iCurrentComponentIndex, ++m_iCurrentSubElementIndex, value);
        }


        /// <summary>
        /// Appends a string to the output. Does not do any EDI related work
        /// on the string.
        /// </summary>
        /// <param name="value"></param>
        public void we(string value)
        {
            // Raw transaction text is allowed only outside a transaction, and the pending segment
            // goes out first.
            WriteCurrentSegment();

            if (m_nState == 3)
            {
                throw BLw.nn("Cannot write a new transaction until the previous one has been closed.");
            }

            m_objCurSchema = null;
            m_objTransactionHeader = null;

            WriteRaw(value);
            // The raw text counts as one transaction for the group or interchange trailer.
            m_iTrnCount++;
        }

        /// <summary>
        /// Sets the output stream. Throws away old one.
        /// </summary>
        public void wx(BSi value)
        {
            // The previous stream is replaced without being closed, and UNA will be written again
            // to the new one.
            m_objOutputStream = value;
            m_bUNA_specified = false;
        }

        /// <summary>
        /// Writes the start or end tag of a functional group.
        /// </summary>
        public void wT(bool start)
        {
            // X12 only. The pending segment is written only if it has elements. The raw tag also
            // gets a segment suffix.
            if (base.M() == peerType.EdiX12)
            {
                if (m_objCurrSegment != null && m_objCurrSegment.k() > 0)
                {
                    WriteCurrentSegment();
                }

                WriteRaw("<" + (start ? "FunctionalGroup" : "/FunctionalGroup") + ">");
            }
        }
        #endregion

        /// <summary>
        /// For each known name, when prid.Or() is true the current value is returned as text.
        /// Otherwise the value carried by prid is applied and an empty string is returned.
        /// </summary>
        protected internal override string TO(ewq prid)
        {
            if (prid.S("ElementDelimiter"))
            {
                if (prid.Or())
                {
                    return this.iy().ToString();
                }

                // The delimiter setters only take effect at level 0. SegmentDelimiter is read with
                // i(prid, true) rather than C(prid).
                this.wR(this.C(prid));
            }
            else if (prid.S("SegmentDelimiter"))
            {
                if (prid.Or())
                {
                    return this.iO().ToString();
                }

                this.wQ(this.i(prid, true));
            }
            else if (prid.S("ComponentDelimiter"))
            {
                if (prid.Or())
                {
                    return this.ia().ToString();
                }

                this.wf(this.C(prid));
            }
            else if (prid.S("ReleaseChar"))
            {
                if (prid.Or())
                {
                    return this.ip().ToString();
                }

                this.wV(this.C(prid));
            }
            else if (prid.S("RepetitionChar"))
            {
                if (prid.Or())
                {
                    return this.ir().ToString();
                }

                this.wn(this.C(prid));
            }
            else if (prid.S("IncludeUNA"))
            {
                if (prid.Or())
                {
                    return this.k().ToString();
                }

                this.B(prid.Op());
            }
            else if (prid.S("EdifactSyntaxVersion"))
            {
                if (prid.Or())
                {
                    return this.GetSyntaxVersion().ToString();
                }

                this.SetSyntaxVersion(prid.Oh());
            }
            else if (prid.S("SegmentSuffix"))
            {
                if (prid.Or())
                {
                    return this.a().ToString();
                }

                this.a(prid.Oh());
            }
            else if (prid.S("encoding"))
            {
                if (prid.Or())
                {
                    return this.M();
                }

                this.V(prid.Of());
            }
            else if (prid.S("CloseStreamAfterInterchange"))
            {
                if (prid.Or())
                {
                    return this.j().ToString();
                }

                this.z(prid.Op());
            }
            else if (prid.S("CrossFieldValidationEnabled"))
            {
                if (prid.Or())
                {
                    return this.t().ToString();
                }

                this.w(prid.Op());
            }
            else if (prid.S("FieldDatatypeValidationEnabled"))
            {
                if (prid.Or())
                {
                    return this.i().ToString();
                }

                this.g(prid.Op());
            }
            else if (prid.S("TransactionOnly"))
            {
                if (prid.Or())
                {
                    return this.V().ToString();
                }

                this.j(prid.Op());
            }
            else if (prid.S("IncludeEmptyElements"))
            {
                if (prid.Or())
                {
                    return this.F().ToString();
                }

                this.M(prid.Op());
            }
            else if (prid.S("ExpandQualifierValues"))
            {
                if (prid.Or())
                {
                    return this.H().ToString();
                }

                this.R(prid.Op());
            }
            else if (prid.S("UNH2ControllingAgency"))
            {
                if (prid.Or())
                {
                    return this.D();
                }

                this.n(prid.Of());
            }
            else
            {
                // Unrecognised names fall through to the base class.
                return base.TO(prid);
            }

            return "";

        }

        /// <summary>
        ///  Writes an element, with its repetitions, components and subcomponents,
        ///  to the current segment.
        /// </summary>
        public void C(Bdh elem, string elementSeqName)
        {
            // Places a parsed element into the pending segment, including its repetitions,
            // components and subcomponents, through the same calls a caller would make.
            BKC currSegSchema = m_objCurrSegment.j();
            Bxo objElemSchema = elem.g();
            if (objElemSchema != null && currSegSchema != null)
            {
                // Advance to the position of the element's schema.
                Bxo objCurrElemSchema = m_objCurrSegment.ww(m_iCurrentElementIndex);
                // When both schemas are known, positions are skipped until the schema at the
                // current index matches (xK) the element's schema. For example, from index 1, a
                // match at index 3 skips 1 and 2 and leaves them empty. Running past the segment's
                // element count (n()) throws BLw.ne.
                while (!objCurrElemSchema.xK(objElemSchema))
                {
                    m_iCurrentElementIndex++;
                    if (!(m_iCurrentElementIndex < currSegSchema.n()))
                    {
                        throw BLw.ne(elem.B());
                    }

                    objCurrElemSchema = m_objCurrSegment.ww(m_iCurrentElementIndex);
                }
            }

            if (elem.Bo())
            {
                // repeated
                int iRepCount = elem.BA();
                // Every repetition is written inside a single iD/iM pair. E(ctr) selects the
                // repetition, and from the second one on ie marks a repeat while the index stays
                // on the open element.
                if (iRepCount > 0)
                {
                    this.iD();

                    for (int ctr = 0; ctr < iRepCount; ctr++)
                    {
                        elem.E(ctr);

                        if (ctr > 0)
                        {
                            this.ie();
                        }

                        BdN composite = elem.j();

                        // With no composite or no components, the element's value from q() is
                        // written as its only component.
                        if (composite == null || !(composite.i() > 0))
                        {
                            this.wM(elem.q());
                        }
                        else
                        {
                            for (int componentCtr = 0; componentCtr < composite.i(); componentCtr++)
                            {
                                Bdi componentNode = composite.o(componentCtr);
                                // A component that has subcomponents is written as an empty
                                // component followed by its subcomponents. When M() is not
                                // positive, the component's own n() value is written as its single
                                // subcomponent.
                                bool bComponentContainsSubComponents = componentNode.j();
                                this.wM(bComponentContainsSubComponents ? "" : componentNode.n());
                                if (bComponentContainsSubComponents)
                                {
                                    if (!(componentNode.M() > 0))
                                    {
                                        wU(componentNode.n());
                                    }
                                    else
                                    {
                                        for (int subComponentCtr = 0; subComponentCtr < componentNode.i(); subComponentCtr++)
                                        {
                                            Bdi subComponentNode = componentNode.o(subComponentCtr);
                                            wU(subComponentNode.n());
                                        }
                                    }
                                }
                            }
                        }
                    }

                    this.iM();
                }
                else
                {
                    // Without repetitions, the current value is written once in the same way.
                    this.iD();

                    BdN composite = elem.j();

                    if (composite == null || !(composite.i() > 0))
                    {
                        this.wM(elem.q());
                    }
                    else
                    {
                        for (int componentCtr = 0; componentCtr < composite.i(); componentCtr++)
                        {
                            Bdi componentNode = composite.o(componentCtr);
                            bool bComponentContainsSubComponents = componentNode.j();
                            this.wM(bComponentContainsSubComponents ? "" : componentNode.n());
                            if (bComponentContainsSubComponents)
                            {
                                if (!(componentNode.M() > 0))
                                {
                                    wU(componentNode.n());
                                }
                                else
                                {
                                    for (int subComponentCtr = 0; subComponentCtr < componentNode.i(); subComponentCtr++)
                                    {
                                        Bdi subComponentNode = componentNode.o(subComponentCtr);
                                        wU(subComponentNode.n());
                                    }
                                }
                            }
                        }
                    }

                    this.iM();
                }
            }
            else
            {
                // Plain elements use wj. Between repetitions, ie steps the index back from the
                // position wj advanced to, so all repetitions share one element position.
                int iRepCount = elem.BA();
                if (iRepCount > 0)
                {

                    for (int ctr = 0; ctr < iRepCount; ctr++)
                    {
                        elem.E(ctr);

                        if (ctr > 0)
                        {
                            this.ie();
                        }

                        wj(elem.q());
                    }
                }
                else
                {
                    wj(elem.q());
                }
            }

            // Targets the element just closed, because trimElement subtracts one from the advanced
            // index.
            S(elementSeqName, true);
        }
        #region private methods
        /// <summary>
        /// Resets the writer to its initial state.
        /// </summary>
        private void ResetAll()
        {
            m_iSegmentSuffix = 0;
            m_iFileWriteMode = 0;
            m_bUNA_specified = false;
            m_iVolatileState = 0;
            m_objCurSchema = null;
            m_objCurLoops = null;
            m_strData = "";
            m_objEdiBytes.k();

            base.S(0);

            this.ResetState();

            // The stream is closed with vQ whoever created it, and IOException is ignored so that
            // the reset always completes.
            if (m_objOutputStream != null)
            {
                try
                {
                    m_objOutputStream.vQ();
                }
                catch (System.IO.IOException)
                {

                }

                m_objOutputStream = null;
            }

            // Loop output for the JSON form is rebuilt from the peer and vdz on every reset.
            m_objLoopInfo = new exL(m_objPeer, vdz);
        }

        /// <summary>
        /// Resets document progress only. Path, stream, suffix and UNA flag stay. Component indices
        /// start at 0 here but SetCurrentSegment sets them to -1.
        /// </summary>
        private void ResetState()
        {
            m_nState = 0;
            m_iFGCount = 0;
            m_iTrnCount = 0;
            m_iPdeCount = 0;
            m_iSegCountInTransaction = 0;
            m_objCurrSegment = null;
            m_objFunctionalGroup = null;
            m_objTransactionHeader = null;
            m_objInterchange = null;
            m_iCurrentElementIndex = 0;
            m_iCurrentComponentIndex = 0;
            m_iCurrentSubElementIndex = 0;
            m_bCalledWriteStartElement = false;
        }

        /// <summary>
        /// These delimiter accessors read and write the JU() settings. Each setter is ignored once
        /// an interchange is open.
        /// </summary>
        protected internal char ia()
        {
            return JU().g();
        }

        protected internal void wf(char value)
        {
            if (m_nState == 0)
            {
                JU().w(value);
            }
        }

        protected internal char iy()
        {
            return JU().t();
        }

        protected internal void wR(char value)
        {
            if (m_nState == 0)
            {
                JU().S(value);
            }
        }

        protected internal char iO()
        {
            return JU().V();
        }

        protected internal void wQ(char value)
        {
            if (m_nState == 0)
            {
                JU().B(value);
            }
        }

        protected internal char ir()
        {
            return JU().S();
        }

        protected internal void wn(char value)
        {
            if (m_nState == 0)
            {
                JU().o(value);
            }
        }

        protected internal char ip()
        {
            return JU().n();
        }

        protected internal void wV(char value)
        {
            if (m_nState == 0)
            {
                JU().a(value);
            }
        }

        /// <summary>
        /// Only EDIFACT has a syntax version; other standards report 0 and ignore the setter.
        /// </summary>
        private int GetSyntaxVersion()
        {
            if (base.M() == peerType.EdiEdifact)
            {
                return ((Bxr)this.JL()).R();
            }
            else return 0;
        }

        private void SetSyntaxVersion(int value)
        {
            if (base.M() == peerType.EdiEdifact)
            {
                ((Bxr)this.JL()).n(value);
            }
        }

        private void PrepareOutput()
        {
            // Runs only when nothing is open, so output is set up once per document.
            if (m_nState != 0)
            {
                return;
            }

            // Mode 0 refuses to reuse a path for which BLw.nA returns true, reporting error 306.
            if (m_strData.Length > 0 && B() == 0 && BLw.nA(m_strData))
            {
                throw new ewr(306, "File \"" + m_strData + "\" exists and FileWriteMode is not set to overwrite or append.");
            }

            this.ResetState();
            m_bClearOutputStream = false;

            // Without a caller stream, a file stream is opened for a path; without a path and with
            // wd(false), an in-memory BSN is used. Either way the writer owns it, so it is closed
            // at flush.
            if (m_objOutputStream == null)
            {
                if (m_strData.Length > 0)
                {
                    try
                    {
                        m_objOutputStream = new BSC(m_strData, B() == 2);
                    }
                    catch (System.IO.FileNotFoundException ex)
                    {
                        throw new ewr(306, "An I/O exception has occurred: " + ewr.n(ex));
                    }

                }
                else if (!m_bDataOK)
                {
                    m_objOutputStream = new BSN();
                }

                m_bClearOutputStream = true;
            }
            else
            {
                // A caller's stream is closed after the interchange only when
                // CloseStreamAfterInterchange is set.
                m_bClearOutputStream = m_bCloseStreamAfterInterchange;
            }

        }

        private void FlushOutput()
        {
            // Everything still open is closed first, so the trailers reach the stream before the
            // flush.
            this.wC(0);

            try
            {
                if (m_objOutputStream != null)
                {
                    m_objOutputStream.Uv();
                    // Before an owned in-memory stream is closed, its bytes are saved into
                    // m_objEdiBytes so that w() can still return them.
                    if (m_bClearOutputStream)
                    {
                        if (m_objOutputStream is BSN)
                        {
                            m_objEdiBytes.B(((BSN)m_objOutputStream).B());
                        }

                        m_objOutputStream.vQ();
                        m_objOutputStream = null;
                    }
                }
            }
            catch (System.IO.IOException)
            {
                throw new ewr(306, "Error writing data.");
            }
        }

        /// <summary>
        /// Closes open levels until the given level is reached.
        /// </summary>
        private void wC(int level)
        {
            // Each close lowers the level: iB returns to a level below 3, ic goes to 1 and iV to
            // 0, so the loop ends.
            while (m_nState > level)
            {
                CloseCurrentLevel();
            }
        }

        /// <summary>
        /// Asserts that there is a cur segment.
        /// </summary>
        private void AssertCurrentSegment()
        {
            if (m_objCurrSegment == null)
            {
                throw new ewr(1010, "A new segment must be started before writing elements or components to it.");
            }
        }

        /// <summary>
        /// Writes the current segment and closes the innermost open level.
        /// </summary>
        private void CloseCurrentLevel()
        {
            // The pending segment goes out before the level's own trailer logic runs.
            WriteCurrentSegment();
            switch (m_nState)
            {
                case 1:
                    iV();
                    break;
                case 2:
                    ic();
                    break;
                case 3:
                    iB();
                    break;
            }
        }

        /// <summary>
        /// Makes the current element complete, and writes it to the output
        /// stream.
        /// </summary>
        private void WriteCurrentSegment()
        {
            System.Text.StringBuilder strb = new System.Text.StringBuilder();
            string segEnd = "";
            BLM x12Helper = null;
            Bxz edifactHelper = null;                                
            int def = 0;
        
            try
            {
                if (m_objCurrSegment != null)
                {
                    // Control headers (interchange, group, transaction) are refreshed by the
                    // helper just before encoding.
                    UpdateControlSegment();
                        
                    // When R() is nonzero, the segment is validated with the data-type flag.
                    // Cross-field checks run only when t() is set.
                    if (R() != 0)
                    {
                        m_objCurrSegment.M(this.i());
                        m_objCurrSegment.M(this, true);
                        if (this.t())
                        {
                            m_objCurrSegment.wb(this);
                        }
                    }

                    if (base.M() == peerType.EdiX12)
                    {
                        // The X12 helper gets the terminator text from the suffix setting: 1 gives
                        // "\r", 2 gives "\n" and any other nonzero value gives "\r\n".
                        if(m_iSegmentSuffix == 1 ) segEnd = "\r";
                        else if (m_iSegmentSuffix == 2 ) segEnd = "\n";
                        else if ( m_iSegmentSuffix != 0) segEnd = "\r\n";
                        x12Helper = (BLM)JL();
                        x12Helper.j(n());                                    
                        x12Helper.t(m_objCurrSegment, segEnd, F(), H(), strb);
                    }
                    else if (base.M() == peerType.EdiJson)
                    {
                        edifactHelper = (Bxz)this.JL();

                        edifactHelper.Y(m_objCurrSegment, F(), H(), strb, m_objLoopInfo);                                    
                    }
                    else
                    {
                        // An HL7 header that matches its level (FHS at 1, BHS at 2, MSH at 3) is
                        // encoded with def = 1. Every other segment uses 0.
                        if (base.M() == peerType.EdiHl7 && ((m_nState == 1 && BLw.k(m_objCurrSegment.S(), "FHS")) ||
                            (m_nState == 2 && BLw.k(m_objCurrSegment.S(), "BHS")) ||
                            (m_nState == 3 && BLw.k(m_objCurrSegment.S(), "MSH"))))
                        {
                            def = 1;
                        }
                        m_objCurrSegment.w(JU(), def, F(), strb);                                    
                    }

                    // The text is encoded with the configured encoding name before it goes to the
                    // stream and the peer.
                    byte[] bytes = ewa.UF(strb.ToString(), this.M());

                    if (m_objOutputStream != null)
                    {
                        m_objOutputStream.vK(bytes);
                    }

                    this.wB(bytes);

                    m_objCurrSegment = null;


                    // WriteSegmentSuffix is skipped for the JSON form.
                    if (!(base.M() == peerType.EdiJson))
                        this.WriteSegmentSuffix();
                }
            }
            catch (System.IO.IOException e)
            {
                throw BLw.ng(e);
            }
            finally
            {
                // Runs even on failure, so a segment that failed to encode is dropped and the next
                // one starts at element 0.
                m_objCurrSegment = null;
                m_iCurrentElementIndex = 0;
                m_iCurrentComponentIndex = -1;
                m_iCurrentSubElementIndex = -1;
            }
        }


        private void UpdateControlSegment()
        {
            // True only when the pending segment is the interchange, group or transaction header.
            if (!(m_objCurrSegment != m_objInterchange && m_objCurrSegment != m_objFunctionalGroup)
                || m_objCurrSegment == m_objTransactionHeader)
            {
                this.JL().fI(m_objCurrSegment);
            }
        }

        private void SetCurrentSegment(Bgd obj)
        {
            m_objCurrSegment = obj;
            m_iCurrentComponentIndex = -1;
            m_iCurrentSubElementIndex = -1;
            m_iCurrentElementIndex = 0;
            m_bCalledWriteStartElement = false;
            // Each segment that becomes current gets the next number from the shared counter.
            obj.w(m_iPdeCount++);
        }

        private void WriteRaw(string value)
        {
            byte[] bytes = ewa.UF(value, this.M());
            this.WriteBytes(bytes, 0, bytes.Length);
        }

        private void WriteBytes(byte[] value, int index, int amt)
        {
            try
            {
                if (value != null && amt > 0)
                {
                    if (m_objOutputStream != null)
                    {
                        m_objOutputStream.WQ(value, index, amt);
                    }

                    this.wB(value);

                    // Every raw write, including UNA and loop tags, is followed by the segment
                    // suffix.
                    this.WriteSegmentSuffix();

                }
            }
            catch (System.IO.IOException v)
            {
                throw BLw.ng(v);
            }
        }

        private void WriteSegmentSuffix()
        {
            byte[] bytes;
            // No suffix is written for 0.
            if (m_iSegmentSuffix == 1) 
            {
                bytes = ewa.UF("\r", this.M());
            }
            else if (m_iSegmentSuffix == 2 ) 
            {
                bytes = ewa.UF("\n", this.M());
            }
            else if (m_iSegmentSuffix != 0)
            {
                bytes = ewa.UF("\r\n", this.M());
            }
            else return;

            if ( m_objOutputStream != null )
            {
                m_objOutputStream.vK(bytes);
            }

            this.wB(bytes);
        }

        #endregion

        #region "Event passing methods"

        /// <summary>
        ///  Passes the error information on to the peer.
        /// </summary>
        public override void FireError(int errorCode, string errDescription)
        {
            // Errors are dropped when there is no BiB peer.
            if (m_objPeer != null)
            {
                m_objPeer.FireError(errorCode, errDescription);
            }
        }

        /// <summary>
        /// Passes validation errors on to the peer as warnings.
        /// </summary>
        public override void y(int errorCode, string errorMessage, int segmentContext, string segmentID, string tsCtl, string type, string extraInfo, int exportType, int status, int iep)
        {
            // Validation errors are reported as warnings; tsCtl, status and iep are not passed on.
            v(errorCode, errorMessage, segmentContext, segmentID, type, extraInfo, exportType);
        }


        /// <summary>
        /// Passes a warning on to the peer.
        /// </summary>
        public virtual void v(int errorCode, string errorMessage, int segmentContext, string segmentID, string type, string extraInfo, int exportType)
        {
            if (m_objPeer != null)
            {
                m_objPeer.FireWarning(errorCode, errorMessage, segmentContext, segmentID, type, extraInfo, exportType);
            }
        }


        /// <summary>
        ///  This method fires the data to be output by the helper.
        /// </summary>
        /// <param name="data"></param>
        public virtual void wB(byte[] data)
        {
            // Every encoded segment, suffix and raw write reaches the peer here, whether or not a
            // stream exists.
            if (m_objPeer != null)
            {
                m_objPeer.FireOutput(data);
            }
        }
        #endregion
    }
}
