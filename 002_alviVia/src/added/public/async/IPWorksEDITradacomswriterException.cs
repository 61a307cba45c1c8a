namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    /// The exception of the Tradacomswriter component: an IPWorksEDIException that carries the engine's error code
    /// and message.
    /// </summary>
    [System.Serializable]
    public class IPWorksEDITradacomswriterException : IPWorksEDIException {
      internal IPWorksEDITradacomswriterException(alviVia.Jqo e) : base(e) { }
    }
}
