namespace alviVia
{
    /// <summary>A node of the tree the sync JSON parser (exh) keeps: its name (B), text (GG), first child (R) and next sibling (V).</summary>
    internal sealed class exK
    {
        private readonly string name;
        private exK firstChild;
        private exK lastChild;
        private exK next;
        internal readonly exK Parent;
        internal string Value = "";

        /// <summary>A node named name, added as the last child of parent (when there is one).</summary>
        internal exK(string name, exK parent)
        {
            this.name = name ?? "";
            Parent = parent;
            if (parent == null) return;
            if (parent.lastChild == null) parent.firstChild = this;
            else parent.lastChild.next = this;
            parent.lastChild = this;
        }

        /// <summary>The name (the member's key; "" for an array item).</summary>
        public string B() { return name; }

        /// <summary>The text of a scalar value ("" for an object or array).</summary>
        public string GG() { return Value; }

        /// <summary>The first child (null when there is none).</summary>
        public exK R() { return firstChild; }

        /// <summary>The next sibling (null when there is none).</summary>
        public exK V() { return next; }
    }
}
