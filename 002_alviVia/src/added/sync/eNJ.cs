namespace alviVia
{
    /// <summary>
    /// The owner of a sync JSON parser (exh): told of the document as XML-like events, the start
    /// (UN) and end (Um) of the document, each element's start (vA) and end (vc), a scalar's text
    /// (vs), and a syntax error (FireError).
    /// </summary>
    internal interface eNJ
    {
        void UN();

        void Um();

        void vA(string name);

        void vs(string text);

        void vc(string name);

        void FireError(int code, string description);
    }
}
