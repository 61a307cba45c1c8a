namespace alviVia
{
    /// <summary>
    /// The owner of the sync RosettaNet receiver engine (SyncRnifReceiverEngine): the public RNIF receiver component,
    /// which gets the engine's errors.
    /// </summary>
    internal interface BiS
    {
        void FireError(int errorCode, string description);
    }
}
