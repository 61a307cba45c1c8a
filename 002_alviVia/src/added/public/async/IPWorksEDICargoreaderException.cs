namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Cargoreader component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDICargoreaderException : IPWorksEDIException {
      internal IPWorksEDICargoreaderException(alviVia.Jqo e) : base(e) { }
    }
}
