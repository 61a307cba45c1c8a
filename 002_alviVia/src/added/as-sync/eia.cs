namespace alviVia
{
    /// <summary>An interface the sync AS2 receiving engine (SyncAs2ReceiverEngine) implements; nothing calls through it.</summary>
    internal interface eia
    {
    }
}
