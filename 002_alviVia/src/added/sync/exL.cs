using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engine's streaming JSON writer, used to write EDI as JSON: objects (M / V),
    /// arrays (H / k), property names (C) and name/value pairs (j), with the commas put in as
    /// items follow each other. The text builds up until g takes it, so a document can be handed
    /// on piece by piece while the nesting state carries over. D starts a new document.
    /// </summary>
    internal sealed class exL
    {
        private readonly StringBuilder text = new StringBuilder();
        // One entry per open object or array: whether an item has been written in it yet.
        private readonly Stack<bool> open = new Stack<bool>();
        private bool afterName;

        /// <summary>A writer for the engine that owns it (its owner and context; the JSON does not depend on them).</summary>
        public exL(object owner, object context)
        {
        }

        /// <summary>Starts a new document: forgets the open objects and arrays and any text not taken.</summary>
        public void D()
        {
            text.Length = 0;
            open.Clear();
            afterName = false;
        }

        /// <summary>Opens an object.</summary>
        public void M()
        {
            Item();
            text.Append('{');
            open.Push(false);
        }

        /// <summary>Closes the innermost object.</summary>
        public void V()
        {
            Close('}');
        }

        /// <summary>Opens an array.</summary>
        public void H()
        {
            Item();
            text.Append('[');
            open.Push(false);
        }

        /// <summary>Closes the innermost array.</summary>
        public void k()
        {
            Close(']');
        }

        /// <summary>Writes a property name; the next object, array or value is its value.</summary>
        public void C(string name)
        {
            Item();
            text.Append(Quote(name)).Append(':');
            afterName = true;
        }

        /// <summary>Writes a property: type 2 writes the value as a JSON string, any other type as it is (a number or literal).</summary>
        public void j(string name, string value, int type)
        {
            C(name);
            afterName = false;
            text.Append(type == 2 ? Quote(value) : (string.IsNullOrEmpty(value) ? "null" : value));
        }

        /// <summary>The text written since the last take; clear empties it.</summary>
        public string g(bool clear)
        {
            string result = text.ToString();
            if (clear) text.Length = 0;
            return result;
        }

        private void Item()
        {
            if (afterName)
            {
                afterName = false;
                return;
            }
            if (open.Count == 0) return;
            if (open.Peek()) text.Append(',');
            open.Pop();
            open.Push(true);
        }

        private void Close(char mark)
        {
            if (open.Count > 0) open.Pop();
            afterName = false;
            text.Append(mark);
        }

        private static string Quote(string value)
        {
            StringBuilder quoted = new StringBuilder("\"");
            foreach (char c in value ?? "")
            {
                switch (c)
                {
                    case '"': quoted.Append("\\\""); break;
                    case '\\': quoted.Append("\\\\"); break;
                    case '\n': quoted.Append("\\n"); break;
                    case '\r': quoted.Append("\\r"); break;
                    case '\t': quoted.Append("\\t"); break;
                    case '\b': quoted.Append("\\b"); break;
                    case '\f': quoted.Append("\\f"); break;
                    default:
                        if (c < ' ') quoted.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else quoted.Append(c);
                        break;
                }
            }
            return quoted.Append('"').ToString();
        }
    }
}
