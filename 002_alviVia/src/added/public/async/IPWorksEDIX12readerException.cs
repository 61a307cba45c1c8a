namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the X12reader component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDIX12readerException : IPWorksEDIException {
      internal IPWorksEDIX12readerException(alviVia.Jqo e) : base(e) { }
    }
}
