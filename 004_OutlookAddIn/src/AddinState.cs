namespace OutlookAddIn
{
    /// <summary>
    /// Holds the add-in state; it starts disconnected, as no connection to the server has been made.
    /// </summary>
    public sealed class AddinState : IAddinState
    {
        public ADDIN_STATE State { get; set; } = ADDIN_STATE.DISCONNECTED;
        public UNAUTHORIZED_STATE? UnauthorizedState { get; set; }
    }
}
