namespace alviVia
{
    /// <summary>The engine's error raised while accepting a received file name.</summary>
    internal sealed class eoC : ewr
    {
        public eoC(int code, string message) : base(code, message)
        {
        }
    }
}
