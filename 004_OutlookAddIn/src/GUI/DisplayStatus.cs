/*
 * Turns the add-in's state flags into one localized status line for display. GetDisplayStatus
 * tests the flags in a fixed priority order, so only the first matching problem is reported. When
 * the add-in is disconnected, GetDisconnectReason appends a reason taken from the unauthorized
 * state. The static Map separately pairs each pending package state name with its resource text.
 */
using OutlookAddIn.Entity;
using System.Collections.Generic;
using R = OutlookAddIn.Resources.GUI.DisplayStatus;

namespace OutlookAddIn.GUI
{
    internal sealed class DisplayStatus : IDisplayStatus
    {
        #region Private Fields
        private readonly IAddinState _addinState;
        #endregion

        /// <summary>
        /// Keys are the enum names produced by ToString, e.g. "PENDING_PACKAGE_UPLOAD", so lookups
        /// must use that same string form. Package states not listed here have no entry.
        /// </summary>
        public static readonly Dictionary<string, string> Map = new Dictionary<string, string>()
        {
            { PACKAGE_STATE.PENDING_FILE_PERSISTENCE.ToString(), R.DisplayStatusFilePersistence },
            { PACKAGE_STATE.PENDING_WORKSPACE_INITIATE.ToString(), R.DisplayStatusWorkspaceInitiate },
            { PACKAGE_STATE.PENDING_PACKAGE_UPLOAD.ToString(), R.DisplayStatusUploadingFiles },
            { PACKAGE_STATE.PENDING_WORKSPACE_COMMIT.ToString(), R.DisplayStatusWorkspaceCommit },
            { PACKAGE_STATE.PENDING_EMAIL_DELIVERY.ToString(), R.DisplayStatusUpdatingEmail },
            { PACKAGE_STATE.PENDING_SENT_ITEM_MODIFICATION.ToString(), R.DisplayStatusSendItemModification },
            { PACKAGE_STATE.PACKAGE_UNRECOVERABLE.ToString(), R.DisplayStatusUnrecoverableError }
        };
        
        public DisplayStatus(IAddinState pAddinState)
        {
            _addinState = pAddinState;
        }

        public string GetDisplayStatus()
        {
            string status = R.DisconnectedFromServer;

            // The order of these checks sets the priority. For example, a state with both
            // VERSION_MISMATCH and DISCONNECTED reports only the version mismatch, and the
            // disconnect reason is never looked up.
            if ((_addinState.State & ADDIN_STATE.IMPROPER_INITIALIZATION) == ADDIN_STATE.IMPROPER_INITIALIZATION)
            {
                status = R.ImproperInitialization;
            }
            else if ((_addinState.State & ADDIN_STATE.VERSION_MISMATCH) == ADDIN_STATE.VERSION_MISMATCH)
            {
                status = R.VersionMismatch;
            }
            else if ((_addinState.State & ADDIN_STATE.SERVICES_UNAVAILABLE) == ADDIN_STATE.SERVICES_UNAVAILABLE)
            {
                status = R.AddinDisabledServicesUnavailable;
            }
            else if ((_addinState.State & ADDIN_STATE.NO_POLICY) == ADDIN_STATE.NO_POLICY)
            {
                status = R.AddinDisabledNoPolicy;
            }
            else if ((_addinState.State & ADDIN_STATE.CERTIFICATE_UNTRUSTED) == ADDIN_STATE.CERTIFICATE_UNTRUSTED)
            {
                status = R.AddinDisabledCertificateUntrusted;
            }
            else if ((_addinState.State & ADDIN_STATE.LICENSE_UNAVAILABLE) == ADDIN_STATE.LICENSE_UNAVAILABLE)
            {
                status = R.LicenseUnavailable;
            }
            else if ((_addinState.State & ADDIN_STATE.DISCONNECTED) != ADDIN_STATE.DISCONNECTED)
            {
                status = R.ConnectedToServer;
            }
            else if ((_addinState.State & ADDIN_STATE.DISCONNECTED) == ADDIN_STATE.DISCONNECTED)
            {
                string reason = GetDisconnectReason();
                // Example: DISCONNECTED together with CREDENTIALS_EXPIRED gives the disconnected
                // text, a space, then the expired-credentials text.
                status = R.DisconnectedFromServer + " " + reason;
            }

            return status;
        }

        #region Private Methods
        /// <summary>
        /// Maps the nullable unauthorized state to its resource text. A null state, or a value not
        /// listed below, yields an empty string.
        /// </summary>
        private string GetDisconnectReason()
        {
            string disconnectReason = string.Empty;

            if (_addinState.UnauthorizedState != null)
            {
                if (_addinState.UnauthorizedState == UNAUTHORIZED_STATE.CREDENTIALS_EXPIRED)
                {
                    disconnectReason = R.CredentialsExpired;
                }
                else if (_addinState.UnauthorizedState == UNAUTHORIZED_STATE.BAD_CREDENTIALS)
                {
                    disconnectReason = R.BadCredentials;
                }
                else if (_addinState.UnauthorizedState == UNAUTHORIZED_STATE.ACCOUNT_DISABLED)
                {
                    disconnectReason = R.AccountDisabled;
                }
                else if (_addinState.UnauthorizedState == UNAUTHORIZED_STATE.ACCOUNT_LOCKED)
                {
                    disconnectReason = R.AccountLocked;
                }
                else if (_addinState.UnauthorizedState == UNAUTHORIZED_STATE.CREDENTIALS_NOT_PROVIDED)
                {
                    disconnectReason = R.CredentialsNotProvided;
                }
            }

            return disconnectReason;
        }
        #endregion
    }
}
