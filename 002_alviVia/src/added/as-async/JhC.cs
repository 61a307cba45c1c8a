namespace alviVia
{
    /// <summary>The async engine's error raised while accepting a received file name.</summary>
    internal sealed class JhC : Jqo
    {
        public JhC(int code, string message) : base(code, message)
        {
        }
    }
}
