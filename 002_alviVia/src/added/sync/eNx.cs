namespace alviVia
{
    /// <summary>
    /// The owner of a sync XML parse (eix): the XML EDI format (BLM), the HTML mailer (etS) and the AS2 profile
    /// manager (BwP). eix hands each token of the document to its owner through these callbacks.
    /// </summary>
    internal interface eNx
    {
        /// <summary>An element starts (isEmpty for "&lt;a/&gt;").</summary>
        void AU(string namespaceUri, string localName, string qualifiedName, bool isEmpty);
        /// <summary>An element ends.</summary>
        void Ad(string namespaceUri, string localName, string qualifiedName, bool isEmpty);
        /// <summary>Text, entities replaced.</summary>
        void Oe(string text);
        /// <summary>White space only text that is not kept.</summary>
        void ON(string text);
        /// <summary>The XML declaration (the text between "&lt;?" and "?&gt;").</summary>
        void Ol(string text);
        /// <summary>A DOCTYPE: the root name and the declaration as written between "&lt;!" and "&gt;".</summary>
        void Qd(string name, string text);
        /// <summary>A named entity reference: what the owner puts into replacement[0] replaces it.</summary>
        void QG(string name, string[] replacement);
        /// <summary>A processing instruction (the text between "&lt;?" and "?&gt;").</summary>
        void Om(string text);
        /// <summary>A comment (the text between "&lt;!--" and "--&gt;").</summary>
        void OT(string text);
        /// <summary>A marked section: ("CDATA", data), or an HTML conditional ("if ...", "").</summary>
        void Qr(string name, string data);
        /// <summary>Any other "&lt;!...&gt;" declaration (the text between "&lt;!" and "&gt;").</summary>
        void OO(string text);
    }
}
