using System.Text;

namespace alviVia
{
    /// <summary>
    /// An element of the sync engine's XML tree: names, attributes (eiB), text, children and
    /// parent, and the span [vyz, B) of its markup in the source text.
    /// </summary>
    internal sealed class eig
    {
        private eig parent;
        private readonly string prefix;
        private readonly string localName;
        private readonly string namespaceUri;
        private readonly string qualifiedName;
        private Bha children;

        /// <summary>The attributes (eiB).</summary>
        public Bha U;
        /// <summary>The element's text.</summary>
        public string k = "";
        /// <summary>Where the element's markup starts in the source text.</summary>
        public int vyz;
        /// <summary>Where the element's markup ends in the source text.</summary>
        public int B;
        private int contentStart;
        private int contentEnd;

        public eig(eig parent, string prefix, string localName, string namespaceUri, string qualifiedName,
            Bha attributes, Bha children, int start, int end)
        {
            this.parent = parent;
            this.prefix = prefix ?? "";
            this.localName = localName ?? "";
            this.namespaceUri = namespaceUri ?? "";
            this.qualifiedName = string.IsNullOrEmpty(qualifiedName) ? this.localName : qualifiedName;
            U = attributes ?? new Bha();
            this.children = children ?? new Bha();
            vyz = start;
            B = end;
        }

        /// <summary>The parent element (null for the root).</summary>
        public eig fv()
        {
            return parent;
        }

        /// <summary>The number of child elements.</summary>
        public int fO()
        {
            return children.Count;
        }

        /// <summary>The child element at index (null when there is none: BLM reads an empty Meta so).</summary>
        public eig w(int index)
        {
            return index >= 0 && index < children.Count ? (eig)children[index] : null;
        }

        /// <summary>The first child element (null when there is none).</summary>
        public eig ff()
        {
            return children.Count > 0 ? (eig)children[0] : null;
        }

        /// <summary>The next element under the same parent (null when this is the last).</summary>
        public eig fe()
        {
            if (parent == null) return null;
            int index = parent.children.IndexOf(this);
            return index >= 0 && index + 1 < parent.children.Count ? (eig)parent.children[index + 1] : null;
        }

        /// <summary>Appends a child element, which takes this element as its parent.</summary>
        public void q(eig child)
        {
            if (child == null) return;
            child.parent = this;
            children.Add(child);
        }

        /// <summary>Releases the tree below this element and detaches it from its parent.</summary>
        public void fh()
        {
            Bha released = children;
            children = new Bha();
            foreach (eig child in released)
            {
                child.parent = null;
                child.fh();
            }
            if (parent != null)
            {
                parent.children.Remove(this);
                parent = null;
            }
        }

        /// <summary>The name as written (with its prefix).</summary>
        public string S()
        {
            return qualifiedName;
        }

        /// <summary>The name without its prefix.</summary>
        public string L()
        {
            return localName;
        }

        /// <summary>Whether the element has this name (as written, or without its prefix).</summary>
        public bool X(string name)
        {
            return name != null && (name == localName || name == qualifiedName);
        }

        /// <summary>The element's text.</summary>
        public string fr()
        {
            return k;
        }

        /// <summary>The value of the named attribute (null when it is absent).</summary>
        public string P(string name)
        {
            foreach (eiB attribute in U)
                if (attribute.w(name)) return attribute.u();
            return null;
        }

        /// <summary>The first child with this name (null when there is none).</summary>
        public eig F(string name)
        {
            foreach (eig child in children)
                if (child.X(name)) return child;
            return null;
        }

        /// <summary>The element at a '/'-separated path of child names below this one (null when a step is missing).</summary>
        public eig n(string path)
        {
            return o(new Bhz(path, "/"));
        }

        /// <summary>The element reached by following the names a tokenizer gives (null when a step is missing).</summary>
        public eig o(Bhz steps)
        {
            eig node = this;
            while (node != null && steps.i()) node = node.F(steps.E());
            return node;
        }

        /// <summary>Where the element's markup starts in the source text.</summary>
        public int X()
        {
            return vyz;
        }

        /// <summary>Where the element's markup ends in the source text.</summary>
        public int w()
        {
            return B;
        }

        /// <summary>The name's prefix ("" when there is none).</summary>
        public string u()
        {
            return prefix;
        }

        /// <summary>The element's namespace URI ("" when there is none).</summary>
        public string t()
        {
            return namespaceUri;
        }

        /// <summary>Where the element's content starts in the source text (after its start tag).</summary>
        public int C()
        {
            return contentStart;
        }

        /// <summary>Where the element's content ends in the source text (at its end tag).</summary>
        public int n()
        {
            return contentEnd;
        }

        /// <summary>Sets the span of the content; the parser (eix) calls it.</summary>
        internal void SetContent(int start, int end)
        {
            contentStart = start;
            contentEnd = end;
        }

        /// <summary>The element's path from the root, as "/name/name/...".</summary>
        public string fI()
        {
            StringBuilder path = new StringBuilder();
            for (eig node = this; node != null; node = node.parent) path.Insert(0, "/" + node.qualifiedName);
            return path.ToString();
        }
    }
}
