using System;
using System.IO;
using System.Text;
using System.Xml;

namespace alviVia
{
    /// <summary>
    /// The engine of the public sync Cargo-IMP translator (Cargotranslator). Input formats: 0 XML,
    /// 1 JSON, 2 Cargo-IMP; output formats the same. Cargo-IMP input is parsed by the reader (BwK)
    /// and the values' tree written as XML or JSON; XML or JSON input (from InputFile, else
    /// InputData) is written value by value through the writer (Bwr), which makes the Cargo-IMP
    /// message. In XML every node is an element named by its schema description (its tag when it
    /// has none), with the node's name in the attribute ID; in JSON every node is a member
    /// { "ID": name, "Value": value or the members of its children }. Separators and line ends are
    /// left out of both: the writer puts them back.
    /// </summary>
    internal sealed class Bwo : Bwr
    {
        private int inputFormat = 0;
        private int outputFormat = 0;
        private int suffix = 0;
        private BLY owner = null;

        public Bwo(object source, object config) : base(source, config)
        {
            if (source is BLY)
                owner = (BLY)source;
        }

        public int Y()
        {
            return inputFormat;
        }

        public void E(int value)
        {
            inputFormat = value;
        }

        public new int R()
        {
            return outputFormat;
        }

        public void H(int value)
        {
            outputFormat = value;
        }

        public int X()
        {
            return suffix;
        }

        public void t(int value)
        {
            suffix = value;
        }

        public override void fh()
        {
            base.fh();
            inputFormat = 0;
            outputFormat = 0;
            suffix = 0;
        }

        /// <summary>Translates the input into the output format.</summary>
        public new void B()
        {
            // Clears what an earlier translation left before reading the new input.
            yfl.Clear();
            g().Clear();
            l.L(null);
            switch (inputFormat)
            {
                case 0:
                    ReadXml();
                    break;
                case 1:
                    ReadJson();
                    break;
                case 2:
                    a();
                    break;
            }
            Bwv root = E();
            switch (outputFormat)
            {
                case 0:
                    WriteOutput(WriteXml(root));
                    break;
                case 1:
                    exL writer = new exL(null, vdz);
                    // One object holds the whole tree.
                    writer.M();
                    WriteJson(root, writer, "");
                    writer.V();
                    WriteOutput(writer.g(true));
                    break;
            }
        }

        private void WriteOutput(string text)
        {
            byte[] data = ewa.Bh(text);
            l.WQ(data, 0, data.Length);
            l.vQ();
        }

        private string WriteXml(Bwv root)
        {
            MemoryStream buffer = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new UTF8Encoding(false);
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(buffer, settings))
            {
                writer.WriteStartDocument();
                WriteXml(root, writer);
                writer.WriteEndDocument();
            }
            return ewa.Bg(buffer.ToArray());
        }

        private void WriteXml(Bwv node, XmlWriter writer)
        {
            if (node.yfs != null && node.yfs.Count > 0)
            {
                writer.WriteStartElement(GetElementName(node.j));
                writer.WriteAttributeString("ID", node.j.B);
                for (int i = 0; i < node.yfs.Count; i++)
                    WriteXml((Bwv)node.yfs[i], writer);
                writer.WriteEndElement();
            }
            else if (!IsSeparator(node))
            {
                writer.WriteStartElement(GetElementName(node.j));
                writer.WriteAttributeString("ID", node.j.B);
                WriteEdgeEscaped(node.Y(), writer);
                writer.WriteEndElement();
            }
        }

        private static bool IsSeparator(Bwv node)
        {
            return node.yfr.Equals("/") || node.yfr.Equals("\r\n") || node.yfr.Equals("-");
        }

        /// <summary>
        /// The element name of a node: its description, or its tag when it has none; "1st..."
        /// becomes "first...", and characters XML names do not allow become '_'.
        /// </summary>
        private string GetElementName(BwY schemaNode)
        {
            string name = schemaNode.yft;
            if (ewa.lP(name))
                name = schemaNode.p;
            if (name.StartsWith("1st", StringComparison.Ordinal))
                name = "first" + ewa.UM(name, 3);
            name = name.Replace(" ", "_").Replace("/", "_");
            name = name.Replace("(", "_").Replace(")", "_");
            name = name.Replace("'", "_").Replace(",", "_");
            return name;
        }

        private void WriteJson(Bwv node, exL writer, string name)
        {
            if (ewa.lP(name))
                name = GetElementName(node.j);
            if (node.yfs != null && node.yfs.Count > 0)
            {
                writer.C(name);
                writer.M();
                writer.j("ID", node.n(), 2);
                writer.C("Value");
                writer.M();
                for (int i = 0; i < node.yfs.Count; i++)
                {
                    Bwv child = (Bwv)node.yfs[i];
                    // A name already used under this node gets "#n" (n: the earlier children of that
                    // name), so the members stay distinct: the third "Name" is written "Name#2".
                    int sameNameCount = 0;
                    for (int k = 0; k < i; k++)
                    {
                        if (((Bwv)node.yfs[k]).n().Equals(child.n()))
                            sameNameCount++;
                    }
                    if (sameNameCount == 0)
                        WriteJson(child, writer, "");
                    else
                        WriteJson(child, writer, GetElementName(child.j) + "#" + sameNameCount);
                }
                writer.V();
                writer.V();
            }
            else if (!IsSeparator(node))
            {
                writer.C(name);
                writer.M();
                writer.j("ID", node.n(), 2);
                writer.j("Value", node.Y(), 2);
                writer.V();
            }
        }

        private void ReadXml()
        {
            eix reader = new eix(null, vdz);
            if (!ewa.lP(S()))
                reader.Gi(S());
            else
                reader.Gu(n());
            LoadXmlNode(reader.vzp);
            Jb();
        }

        /// <summary>
        /// Only elements without children carry values; each is written under the schema node its
        /// path of IDs leads to (root first). Elements with children are walked.
        /// </summary>
        private void LoadXmlNode(eig element)
        {
            if (element.fO() == 0)
            {
                Bha path = new Bha();
                for (eig current = element; current != null; current = current.fv())
                    path.S(current.P("ID"), 0);
                BwY schemaNode = FindSchemaNode(path);
                B(schemaNode.B, UnescapeEdgeWhitespace(element.fr()));
            }
            else
            {
                for (int i = 0; i < element.fO(); i++)
                    LoadXmlNode(element.w(i));
            }
        }

        private void ReadJson()
        {
            exh reader = new exh(null, vdz);
            reader.B(true);
            reader.H(true);
            reader.w(true);
            reader.RG(!ewa.lP(S()) ? File.ReadAllText(S()) : n());
            exK json = reader.RR("/json");
            if (json == null || json.R() == null)
                throw new ewr(202, "Invalid json");
            LoadJsonNode(json.R());
            Jb();
        }

        private void LoadJsonNode(exK node)
        {
            exK id = Child(node, "ID");
            if (id == null)
                throw new ewr(202, "Invalid json");
            exK value = Child(node, "Value");
            if (value == null)
                throw new ewr(202, "Invalid json");
            // A Value without members is a value; otherwise each member is a child node.
            if (value.R() == null)
            {
                Bha path = new Bha();
                // Two steps up: past the parent's "Value" member to the parent node; the walk ends at
                // the top node, under the document's wrapper.
                for (exK current = node; current != null && current.Parent != null; current = current.Parent.Parent)
                    path.S(Child(current, "ID").GG(), 0);
                BwY schemaNode = FindSchemaNode(path);
                B(schemaNode.B, value.GG());
            }
            else
            {
                for (exK child = value.R(); child != null; child = child.V())
                    LoadJsonNode(child);
            }
        }

        private static exK Child(exK node, string name)
        {
            for (exK child = node.R(); child != null; child = child.V())
            {
                if (child.B() == name)
                    return child;
            }
            return null;
        }

        /// <summary>The schema node a path of names leads to: the message first, then a child by name at each step.</summary>
        private BwY FindSchemaNode(Bha names)
        {
            if (names.Count == 0)
                throw new ewr(202, "Invalid names");
            string rootName = (string)names[0];
            BwY node = V(rootName);
            if (node == null)
                throw new ewr(202, "Unknown scheme: " + rootName);
            for (int i = 1; i < names.Count; i++)
            {
                BwY child = node.S((string)names[i]);
                if (child == null)
                    throw new ewr(202, "No scheme node matches the name '" + names[i] + "'");
                node = child;
            }
            return node;
        }

        /// <summary>
        /// Writes a value with its edge blanks (spaces and tabs) as character references, so they
        /// survive the writer and the reader: "  ab " is written "&amp;#032;&amp;#032;ab&amp;#032;".
        /// </summary>
        private void WriteEdgeEscaped(string text, XmlWriter writer)
        {
            int start = 0;
            while (start < text.Length && (text[start] == ' ' || text[start] == '\t'))
                start++;
            int end = text.Length - 1;
            while (end > start && (text[end] == ' ' || text[end] == '\t'))
                end--;
            for (int i = 0; i < start; i++)
                writer.WriteRaw(text[i] == ' ' ? "&#032;" : "&#009;");
            writer.WriteString(ewa.Bl(text, start, end + 1));
            for (int i = end + 1; i < text.Length; i++)
                writer.WriteRaw(text[i] == ' ' ? "&#032;" : "&#009;");
        }

        private string UnescapeEdgeWhitespace(string text)
        {
            text = text.Replace("&#032;", " ");
            text = text.Replace("&#009;", "\t");
            return text;
        }

        public override void FireError(int code, string description)
        {
            if (owner != null)
                owner.FireError(code, description);
        }
    }
}
