namespace alviVia
{
    /// <summary>
    ///  This class is designed to connect X12EdiWriter events to 
    ///  X12SecurityInfoValidator events.
    /// </summary>
    sealed class BgL : BiP
    {
        /// <summary>
        /// Set once in the constructor and never checked for null, so every forwarding call here
        /// needs a non-null validator.
        /// </summary>
        Bie m_objValidator = null;
        public BgL(Bie validator)
        {
            this.m_objValidator = validator;
        }

        public void FireError(int errorCode, string description)
        {
            this.m_objValidator.FireError(errorCode, description);
        }

        /// <summary>
        /// This bridge never forwards warnings; any call is treated as a path that cannot occur and
        /// throws.
        /// </summary>
        public void FireWarning(int code, string description, int segmentContext, string segmentID, string tsCtl, string type, string extraInfo, int exportType)
        {
            throw new ewr("Impossible.");
        }

        /// <summary>
        ///    This event is fired to request the schema that defines the current EDI
        ///    segment.
        /// </summary>
        /// <param name="elementSeqName">The sequence name of the element.</param>
        /// <param name="messageID">The message ID containing the current element.</param>
        public void FireResolveSchema(string elementSeqName, string messageID)
        {
            this.m_objValidator.FireResolveSchema(elementSeqName, messageID);
        }


        /// <summary>
        ///    This event is fired at the start of a new interchange, which is
        ///    the ISA segment in X12 and UNB segment in EDIFACT.
        /// </summary>
        /// <param name="senderID">The sender of the interchange.</param>
        /// <param name="receiverID">The receiver of the interchange.</param>
        /// <param name="date">The date of the interchange.</param>
        public void FireStartInterchange(string senderID, string receiverID, string date)
        {
            this.m_objValidator.FireStartInterchange(senderID, receiverID, date);
        }

        /// <summary>
        ///    This event is fired at the start of a new functional group,
        ///    which is the GS segment in X12 and UNG segment in EDIFACT.
        /// </summary>
        /// <param name="senderID">The sender of the functional group.</param>
        /// <param name="receiverID">The receiver of the functional group.</param>
        /// <param name="date">The date of the functional group document.</param>
        public void FireStartFunctionalGroup(string senderID, string receiverID, string date)
        {
            this.m_objValidator.FireStartFunctionalGroup(senderID, receiverID, date);
        }

        /// <summary>
        ///    This event is fired at the start of a new transaction,
        ///    which is the ST segment in X12 and UNH segment in EDIFACT.
        /// </summary>
        /// <param name="id">The ID of the transaction (transaction set id in X12 and message id in EDIFACT).</param>
        /// <param name="controlNumber">The control number of the transaction.</param>
        /// <param name="trackingNumber">The tracking number of the tranasction.</param>
        /// <param name="implementationRef">The implementation reference of the transaction (message version / release in EDIFACT).</param>
        public void FireStartTransaction(string id, string controlNumber, string trackingNumber, string implementationRef)
        {
            this.m_objValidator.FireStartTransaction(id, controlNumber, trackingNumber, implementationRef);
        }

        /// <summary>
        ///    This event is fired when a new loop is entered.
        ///   </summary>
        /// <param name="id">The ID of the loop.</param>
        public void FireStartLoop(string id)
        {
            this.m_objValidator.FireStartLoop(id);
        }

        /// <summary>
        ///    This event is fired when a loop is exited.
        /// </summary>
        public void FireEndLoop()
        {
            this.m_objValidator.FireEndLoop();
        }

        /// <summary>
        ///    This event is fired when the transaction is exited, which is
        ///    the SE segment in X12 and UNT segment in EDIFACT.
        /// </summary>
        /// <param name="id">The ID of the transaction (transaction set id in X12 and message id in EDIFACT).</param>
        /// <param name="controlNumber">The control number of the transaction.</param>
        /// <param name="segmentCount">The number of segments in the transaction.</param>
        /// <param name="trackingNumber">The tracking number of the tranasction.</param>
        public void FireEndTransaction(string id, string controlNumber, int segmentCount, string trackingNumber)
        {
            this.m_objValidator.FireEndTransaction(id, controlNumber, segmentCount, trackingNumber);
        }

        /// <summary>
        ///    This event is fired when the functional group is exited, which
        ///    is the GE segment in X12 and UNE segment in EDIFACT.
        /// </summary>
        /// <param name="id">The ID of the functional group.</param>
        /// <param name="controlNumber">The control number of the functional group.</param>
        /// <param name="transactionCount">The number of transactions in the functional group.</param>
        /// <param name="trackingNumber">The tracking number of the functional group.</param>
        public void FireEndFunctionalGroup(string id, string controlNumber, int transactionCount, string trackingNumber)
        {
            this.m_objValidator.FireEndFunctionalGroup(id, controlNumber, transactionCount, trackingNumber);
        }

        /// <summary>
        ///    This event is fired when the interchange is exited, which is the IEA
        ///    segment in X12 and UNZ segment in EDIFACT.
        /// </summary>
        /// <param name="date">The date of the interchange.</param>
        /// <param name="controlNumber">The control number of the interchange.</param>
        /// <param name="functionalGroupCount">The number of functional groups in the interchange.</param>
        public void FireEndInterchange(string date, string controlNumber, string functionalGroupCount)
        {
            this.m_objValidator.FireEndInterchange(date, controlNumber, functionalGroupCount);
        }

        /// <summary>
        ///    This event is fired after each segment has been handled.
        /// </summary>
        /// <param name="name">The name of the current segment.</param>
        /// <param name="id">The ID of the current segment.</param>
        /// <param name="tsctl">The tsCtl of the current segment.</param>
        /// <param name="type">The type of the current segment.</param>
        public void FireSegment(string name, string id, string tsctl, string type)
        {
            this.m_objValidator.FireSegment(name, id, tsctl, type);
        }
    }
}
