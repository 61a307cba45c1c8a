using System.Collections;
using System.IO;

namespace alviVia
{
    /// <summary>
    /// The code lists of the sync Cargo-IMP schemas (codes.json beside the message schemas, loaded
    /// by BwS): each list is named, and holds codes with their descriptions. The reader (BwK) checks
    /// a value against the list its node's "codes#List" rule names, and keeps the description.
    /// </summary>
    internal sealed class Bwq
    {
        private readonly Hashtable lists = new Hashtable();

        private Bwq()
        {
        }

        /// <summary>Loads a code list file: { "List": { "Code": "Description", ... }, ... }.</summary>
        public static Bwq o(string path)
        {
            exh parser = new exh(null, new object());
            parser.B(true);
            parser.H(true);
            parser.w(true);
            parser.RG(File.ReadAllText(path));
            exK root = parser.RR("/json");
            if (root == null)
                throw new ewr(1000, "Invalid code list file \"" + path + "\".");
            Bwq result = new Bwq();
            for (exK list = root.R(); list != null; list = list.V())
            {
                Hashtable codes = new Hashtable();
                for (exK code = list.R(); code != null; code = code.V())
                    codes[code.B()] = code.GG();
                result.lists[list.B()] = codes;
            }
            return result;
        }

        /// <summary>Whether the named list holds the code (false when there is no such list).</summary>
        public bool V(string list, string code)
        {
            Hashtable codes = (Hashtable)lists[list];
            return codes != null && codes.ContainsKey(code);
        }

        /// <summary>The description of the code in the named list ("" when it has none).</summary>
        public string g(string list, string code)
        {
            Hashtable codes = (Hashtable)lists[list];
            return codes == null ? "" : (string)codes[code] ?? "";
        }
    }
}
