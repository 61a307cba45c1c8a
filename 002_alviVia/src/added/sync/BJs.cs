namespace alviVia
{
    /// <summary>Date format of the X12 interchange header: ISA09 is the date as YYMMDD.</summary>
    internal static class BJs
    {
        public const string zIw = "yyMMdd";
    }
}
