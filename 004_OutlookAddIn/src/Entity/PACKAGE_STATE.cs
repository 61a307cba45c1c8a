namespace OutlookAddIn.Entity
{
    /// <summary>
    /// The steps of a package, in order.
    /// </summary>
    public enum PACKAGE_STATE
    {
        PENDING_FILE_PERSISTENCE,
        PENDING_WORKSPACE_INITIATE,
        PENDING_PACKAGE_UPLOAD,
        PENDING_WORKSPACE_COMMIT,
        PENDING_EMAIL_DELIVERY,
        PENDING_SENT_ITEM_MODIFICATION,
        PACKAGE_UNRECOVERABLE
    }
}
