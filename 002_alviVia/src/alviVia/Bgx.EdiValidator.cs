using System;

namespace alviVia
{
    /// <summary>
    /// Collects validation errors raised while checking security info and passes each one on to the
    /// peer, keeping at most a configurable number in memory.
    /// </summary>
    class Bgx : Bgw, Bie
    {
        private int m_iMaxValidationErrors;
        private Bie m_objPeer;
        private Bha m_valInfos = new Bha();

        public Bgx(object peer, object ldata) : base(new BgL((Bie)peer), ldata)
        {
            if (peer != null && peer is Bie)
            {
                m_objPeer = (Bie)peer;
            }

            // Runs after the base constructor so the setting applies to the fully built base with
            // its BgL event bridge.
            this.tG(true);

            // Default cap on stored validation errors; it can be changed through the
            // "MaxValidationErrors" property.
            m_iMaxValidationErrors = 200;
        }

        /// <summary>
        /// Returns the list of security info validation errors 
        /// </summary>
        public Bha L()
        {
            return m_valInfos;
        }

        /// <summary>
        /// Clear the ValidationInfos from the internal buffer.
        /// </summary>
        public void V()
        {
            m_valInfos.Clear();
            // The stored list is emptied first, then the base is told to clear its own state.
            uK();
        }

        /// <summary>
        /// Handles "MaxValidationErrors" here and hands every other property to the base. A read
        /// returns the current cap; a write sets it and returns an empty string.
        /// </summary>
        protected internal override string TO(ewq propid)
        {
            if (propid.S("MaxValidationErrors"))
            {
                if (propid.Or())
                {
                    return m_iMaxValidationErrors.ToString();
                }

                // No lower bound is applied, so a zero or negative value means no further errors
                // are stored, while events still reach the peer.
                m_iMaxValidationErrors = propid.Oh();
            }
            else
            {
                return base.TO(propid);
            }

            return "";
        }

        public override void y(int errorCode, string errorMessage, int segmentContext, string segmentID, string tsCtl, string type, string extraInfo, int exportType, int iep, int integrityStatus)
        {
            FireValidationError(errorCode, errorMessage, segmentContext, segmentID, tsCtl, type, extraInfo, exportType, iep, integrityStatus);
        }

        /// <summary>
        ///    This event is fired for validation errors in the file. These are caused
        ///    by standard requirements, such as missing mandatory fields or semantic
        ///    errors.
        /// </summary>
        /// <param name="errorCode">errorCode</param>
        /// <param name="errorMessage">errorMessage</param>
        /// <param name="segmentContext">segmentContext</param>
        /// <param name="segmentID">segmentID</param>
        /// <param name="tsCtl">tsCtl</param>
        /// <param name="type">type</param>
        /// <param name="extraInfo">extraInfo</param>
        /// <param name="exportType">exportType</param>
        /// <param name="iep">iep</param>
        /// <param name="integrityStatus">integrityStatus</param>
        public void FireValidationError(int errorCode, string errorMessage, int segmentContext, string segmentID, string tsCtl, string type, string extraInfo, int exportType, int iep, int integrityStatus)
        {
            if (m_objPeer != null)
            {
                // Once the cap is reached, later errors are no longer stored but are still
                // forwarded. For example, with the default of 200 the 201st error fires an event
                // but is not added to the list.
                if (m_valInfos.Count < m_iMaxValidationErrors)
                {
                    m_valInfos.Add(new Bxi(errorCode, errorMessage, segmentContext, segmentID, tsCtl, type, extraInfo, exportType, iep, integrityStatus));
                }

                // Forwarding happens only when a peer exists; without a peer nothing is stored
                // either, because the whole block is skipped.
                m_objPeer.FireValidationError(errorCode, errorMessage, segmentContext, segmentID, tsCtl, type, extraInfo, exportType, iep, integrityStatus);
            }

        }
    }
}
