using System;

namespace OutlookAddIn
{
    /// <summary>
    /// The add-in's connection state as the status line shows it.
    /// </summary>
    public interface IAddinState
    {
        ADDIN_STATE State { get; }
        UNAUTHORIZED_STATE? UnauthorizedState { get; }
    }

    /// <summary>
    /// Flags; several may be set at once.
    /// </summary>
    [Flags]
    public enum ADDIN_STATE
    {
        IMPROPER_INITIALIZATION = 1,
        VERSION_MISMATCH = 2,
        SERVICES_UNAVAILABLE = 4,
        NO_POLICY = 8,
        CERTIFICATE_UNTRUSTED = 16,
        LICENSE_UNAVAILABLE = 32,
        DISCONNECTED = 64
    }

    /// <summary>
    /// Why the server refused the user.
    /// </summary>
    public enum UNAUTHORIZED_STATE
    {
        CREDENTIALS_EXPIRED,
        BAD_CREDENTIALS,
        ACCOUNT_DISABLED,
        ACCOUNT_LOCKED,
        CREDENTIALS_NOT_PROVIDED
    }
}
