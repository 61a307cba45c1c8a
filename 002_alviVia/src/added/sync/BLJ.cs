/*
 * Keeps code lists for envelope qualifier elements in two tables, one per kind, keyed by element
 * description. The static constructor fills both tables once, storing each list as a flat array of
 * alternating code and meaning. E looks up an element's description in the table of the given kind
 * and hands every complete code and meaning pair to the element's AddCode. Descriptions with no
 * list leave the element untouched.
 */
using System.Collections;

namespace alviVia
{
    /// <summary>
    /// Code lists of the envelope qualifier elements (public X12 and EDIFACT service codes). While a
    /// standard's qualifier flag (BLe.w) is on, each envelope element the standard defines is passed
    /// here with its description, and the element gets the codes of that description, with their
    /// meanings: validation then rejects other values, and output can show the meaning of a code.
    /// </summary>
    internal static class BLJ
    {
        // kind 0: X12 envelopes (ISA/GS), also used by HL7; kind 1: EDIFACT service segments.
        private static readonly Hashtable[] lists = { new Hashtable(), new Hashtable() };

        /// <summary>
        /// The runtime runs this type initializer once, before the first call to E, so every lookup
        /// sees fully filled tables.
        /// </summary>
        static BLJ()
        {
            // The first argument picks the table (0 or 1; any other kind throws from the array
            // index). The description is the lookup key and must match the element's description
            // character for character, because Hashtable compares string keys by ordinal equality.
            Add(0, "Authorization Information Qualifier", "00", "No Authorization Information Present", "01", "UCS Communications ID",
                "02", "EDX Communications ID", "03", "Additional Data Identification", "04", "Rail Communications ID",
                "05", "Department of Defense (DoD) Communication Identifier", "06", "United States Federal Government Communication Identifier");
            Add(0, "Security Information Qualifer", "00", "No Security Information Present", "01", "Password");
            // Codes are kept as strings, so "01" keeps its leading zero and letter codes such as
            // "ZZ" sit beside the numeric ones.
            Add(0, "Interchange ID Qualifier", "01", "Duns (Dun & Bradstreet)", "02", "SCAC (Standard Carrier Alpha Code)",
                "03", "FMC (Federal Maritime Commission)", "04", "IATA (International Air Transport Association)",
                "07", "Global Location Number (GLN)", "08", "UCC EDI Communications ID (Comm ID)", "09", "X.121 (CCITT)",
                "10", "Department of Defense (DoD) Activity Address Code", "11", "DEA (Drug Enforcement Administration)",
                "12", "Phone (Telephone Companies)", "13", "UCS Code", "14", "Duns Plus Suffix",
                "15", "Petroleum Accountants Society of Canada Company Code", "16", "Duns Number With 4-Character Suffix",
                "17", "American Bankers Association (ABA) Transit Routing Number",
                "18", "Association of American Railroads (AAR) Standard Distribution Code", "19", "EDI Council of Australia (EDICA) Communications ID Number",
                "20", "Health Industry Number (HIN)", "21", "Integrated Postsecondary Education Data System", "22", "Federal Interagency Commission on Education",
                "23", "National Center for Education Statistics", "24", "Employer's Identification Number", "25", "Carrier Identification Number",
                "26", "Plan Identification Number", "27", "Carrier Identification Number as assigned by Health Care Financing Administration (HCFA)",
                "28", "Fiscal Intermediary Identification Number", "29", "Medicare Provider and Supplier Identification Number",
                "30", "U.S. Federal Tax Identification Number", "31", "Jurisdiction Identification Number Plus 4",
                "32", "U.S. Federal Employer Identification Number (FEIN)", "33", "National Association of Insurance Commissioners Company Code (NAIC)",
                "34", "Medicaid Provider and Supplier Identification Number", "35", "Statistics Canada Canadian College Student Information System Institution Codes",
                "36", "Statistics Canada University College Academic Student Information System Institution Codes", "37", "Society of Property Information Compilers and Analysts",
                "38", "The College Board's Admission Testing Program 4-Digit Code of Postsecondary Institutions",
                "AM", "Association Mexicana del Codigo de Producto (AMECOP) Communication ID", "NR", "National Retail Merchants Association (NRMA) - Assigned",
                "SA", "User Identification Number as assigned by the Safety and Fitness Electronic Records (SAFER) System", "SN", "Standard Address Number",
                "ZZ", "Mutually Defined");
            // Codes here are a single character, so one-character values are what the element
            // accepts.
            Add(0, "Acknowlegment Requested Code", "0", "No Interchange Acknowledgment Requested", "1", "Interchange Acknowledgment Requested (TA1)");
            Add(0, "Interchange Usage Indicator Code", "I", "Information", "P", "Production Data", "T", "Test Data");
            Add(0, "Responsible Agency Code", "T", "Transportation Data Coordinating Committee (TDCC)", "X", "Accredited Standards Committee X12");
            // EDIFACT service codes go into table 1, so an X12 element with the same description
            // never gets these codes.
            Add(1, "Syntax identifier", "UNOA", "UN/ECE level A", "UNOB", "UN/ECE level B", "UNOC", "UN/ECE level C", "UNOD", "UN/ECE level D",
                "UNOE", "UN/ECE level E", "UNOF", "UN/ECE level F", "UNOG", "UN/ECE level G", "UNOH", "UN/ECE level H", "UNOI", "UN/ECE level I",
                "UNOJ", "UN/ECE level J", "UNOK", "UN/ECE level K", "UNOW", "UN/ECE level W", "UNOX", "UN/ECE level X", "UNOY", "UN/ECE level Y",
                "KECA", "Korean Character Set");
            Add(1, "Syntax version number", "1", "Version 1", "2", "Version 2", "3", "Version 3", "4", "Version 4", "5", "Version 5");
            Add(1, "Acknowledgement request", "1", "Acknowledgement requested", "2", "Indication of receipt");
            // This list holds a single pair, so the element gets just the code "1".
            Add(1, "Test indicator", "1", "Interchange is a test");
        }

        /// <summary>
        /// Codes are passed as one flat list: code, meaning, code, meaning and so on.
        /// </summary>
        private static void Add(int kind, string description, params string[] codes)
        {
            // Indexer assignment replaces any list already stored under the same description
            // instead of throwing, as Hashtable.Add would.
            lists[kind][description] = codes;
        }

        /// <summary>Gives the element the codes listed for its description, if there are any.</summary>
        public static void E(int kind, BNo element, string description)
        {
            // A null description is caught first because the Hashtable indexer throws on a null
            // key. An unknown description returns null from the indexer, and the cast keeps it
            // null.
            string[] codes = description == null ? null : (string[])lists[kind][description];
            if (codes == null) return;
            // The index steps by two, and the bound index + 1 < Length skips a trailing code that
            // has no meaning. For example, the five-pair "Syntax version number" list gives five
            // AddCode calls, "1" through "5".
            for (int index = 0; index + 1 < codes.Length; index += 2) element.AddCode(codes[index], codes[index + 1]);
        }
    }
}
