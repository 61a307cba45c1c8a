/*
 * Removes terminal escape sequences from byte chunks. t copies the bytes outside sequences to a
 * new buffer; an ESC byte starts collecting the following bytes until IsSequenceEnd decides the
 * sequence is complete, using Matches for exact forms and IsControlSequence for bracket forms. The
 * state lives in fields, so a sequence cut across two calls of t is still removed when the rest
 * arrives.
 */
namespace alviVia
{
    using System;

    internal sealed class evr
    {
        /// <summary>
        /// These are the bytes after ESC that open title sequences; such sequences end only at BEL
        /// (0x07).
        /// </summary>
        private static byte[] titleAndIconSequence = new byte[] { 93/*]*/, 48/*0*/, 59/*;*/};
        private static byte[] titleSequence = new byte[] { 93/*]*/, 50/*2*/, 59/*;*/ };

        /// <summary>
        /// The cache for the data in an escape sequence.
        /// </summary>
        private edB sequence = new edB();
        /// <summary>
        /// Whether we are stripping the data from an escape sequence.
        /// </summary>
        private bool inSequence = false;
        /// <summary>
        /// The last offset in the current cache for when there is an escape character at the end of the cache.
        /// </summary>
        private int segmentStart = 0;
        /// <summary>
        /// Whether the current data being parsed is in quotes.
        /// </summary>
        private bool inQuotes = false;
        /// <summary>
        /// Returns the data with escape sequences removed.
        /// </summary>
        /// <param name="data">The data to sanitize and return.</param>
        /// <returns>
        /// The data with escape sequences removed.
        /// </returns>
        public byte[] t(byte[] data)
        {
            edB output = new edB();
            // segmentStart restarts at 0 on each call because indexes are per chunk, while
            // inSequence carries over from the previous chunk.
            segmentStart = 0;

            for (int index = 0; index < data.Length; index++)
            {
                if (inSequence)
                {
                    // Each byte is added to sequence before the end test, so for ESC [2J the test
                    // sees "[", then "[2", then "[2J", which matches Erase Screen and ends the
                    // sequence, and plain text resumes after the J.
                    this.sequence.Os(data[index]);
                    if (this.IsSequenceEnd(data[index]))
                    {
                        segmentStart = index + 1;
                        Reset(false);
                    }
                }
                else
                {
                    // ESC closes the plain run: bytes from segmentStart up to the ESC go to
                    // output, and Reset(true) starts an empty sequence, so the ESC byte itself is
                    // not stored.
                    if (data[index] == (byte)'\u001b')
                    {
                        output.Ap(data, segmentStart, index);
                        Reset(true);
                    }
                }
            }

            // If the chunk ends inside a sequence, nothing after the ESC is output; the remaining
            // bytes are judged on the next call.
            if (!inSequence)
            {
                output.Ap(data, segmentStart, data.Length);
            }

            return output.V();
        }

        /// <summary>
        /// Returns true when the byte just added completes the sequence; any byte following a lone
        /// '(' or ')' completes a character-set designation, as in ESC ( B.
        /// </summary>
        private bool IsSequenceEnd(byte value)
        {
            // A character-set designation ends at the byte after '(' or ')'.
            if (this.sequence.j() == 2 && (this.sequence.V()[0] == '(' || this.sequence.V()[0] == ')'))
            {
                Report(this.sequence.V()[0] == '(' ? "Font Set G0" : "Font Set G1");
                return true;
            }

            // Title text can contain letters and quotes, so the letter rules below are skipped and
            // only BEL ends it.
            if (this.sequence.OA(titleAndIconSequence) || this.sequence.OA(titleSequence))
            {
                return value == '\u0007';
            }

            // A double quote toggles inQuotes, and while it is set no byte ends the sequence.
            if (value == '"') inQuotes = !inQuotes;
            if (inQuotes) return false;
            string description = "";

            switch ((char)value)
            {
                case 'c':
                    if (Matches("c")) description = "Reset Device";
                    else if (Matches("[c")) description = "Query Device Code";
                    else if (IsControlSequence()) description = "Report Device Code";
                    break;
                case 'n':
                    if (Matches("[5n")) description = "Query Device Status";
                    if (Matches("[0n")) description = "Report Device OK";
                    if (Matches("[3n")) description = "Report Device Failure";
                    if (Matches("[6n")) description = "Query Cursor Position";
                    break;
                case 'R':
                    if (IsControlSequence()) description = "Report Cursor Position";
                    break;
                case 'h':
                    if (Matches("[7h")) description = "Enable Line Wrap";
                    else if (Matches("[?12h")) description = "Text Cursor Enable Blinking";
                    else if (Matches("[?25h")) description = "Text Cursor Enable Mode Show";
                    break;
                case 'l':
                    if (Matches("[7l")) description = "Disable Line Wrap";
                    else if (Matches("[?12l")) description = "Text Cursor Disable Blinking";
                    else if (Matches("[?25l")) description = "Text Cursor Enable Mode Hide";
                    break;
                // A lone '(' or ')' keeps collecting so that the length-2 rule at the top handles
                // the next byte.
                case '(':
                    if (Matches("(")) return false;
                    break;
                case ')':
                    if (Matches(")")) return false;
                    break;
                case 'H':
                    if (Matches("H")) description = "Set Tab";
                    else if (IsControlSequence()) description = "Cursor Home";
                    break;
                case 'A':
                    if (IsControlSequence()) description = "Cursor Up";
                    break;
                case 'B':
                    if (IsControlSequence()) description = "Cursor Down";
                    break;
                case 'C':
                    if (IsControlSequence()) description = "Cursor Forward";
                    break;
                case 'D':
                    if (Matches("D")) description = "Scroll Down";
                    else if (IsControlSequence()) description = "Cursor Backward";
                    break;
                case 'f':
                    if (IsControlSequence()) description = "Force Cursor Position";
                    break;
                case 's':
                    if (Matches("[s")) description = "Save Cursor";
                    break;
                case 'u':
                    if (Matches("[u")) description = "Unsave Cursor";
                    break;
                // '7' and '8' end only the forms ESC 7 and ESC 8; inside parameters such as [?7
                // they are digits, and collecting goes on.
                case '7':
                    if (Matches("7")) description = "Save Cursor & Attrs";
                    else return false;
                    break;
                case '8':
                    if (Matches("8")) description = "Restore Cursor & Attrs";
                    else return false;
                    break;
                case 'r':
                    if (Matches("[r")) description = "Scroll Screen";
                    else if (IsControlSequence()) description = "Scroll Screen";
                    break;
                case 'M':
                    if(Matches("M")) description = "Scroll Up";
                    break;
                case 'g':
                    if (Matches("[g")) description = "Clear Tab";
                    else if (Matches("[3g")) description = "Clear All Tabs";
                    break;
                case 'K':
                    if (Matches("[K")) description = "Erase End of Line";
                    else if (Matches("[1K")) description = "Erase Start of Line";
                    else if (Matches("[2K")) description = "Erase Line";
                    break;
                case 'J':
                    if (Matches("[J")) description = "Erase Down";
                    else if (Matches("[1J")) description = "Erase Up";
                    else if (Matches("[2J")) description = "Erase Screen";
                    break;
                case 'i':
                    if (Matches("[i")) description = "Print Screen";
                    else if (Matches("[1i")) description = "Print Line";
                    else if (Matches("[4i")) description = "Stop Print Log";
                    else if (Matches("[5i")) description = "Start Print Log";
                    break;
                case 'p':
                    break;
                case 'm':
                    if (IsControlSequence()) description = "Set Attribute Mode";
                    break;
                case 'X':
                    if (IsControlSequence()) description = "Erase Character";
                    break;
                // Any other final byte of a control sequence ends it; other bytes keep collecting.
                default:
                    // For example "[2Z" ends here with an unknown description, while "[2" followed
                    // by '5' stays open because digits are below 0x40.
                    if (value >= 0x40 && value <= 0x7E && this.sequence.j() > 1 && IsControlSequence()) break;
                    return false;
            }

            // The listed final letters end the sequence even without an exact match, so "[1n"
            // matches none of the n forms and is described as an unknown escape sequence.
            if (description.Length == 0) description = "Unknown Escape sequence '" + this.sequence.t() + "'";

            Report(description);

            return true;
        }
        /// <summary>
        /// Only the leading '[' and a non-empty split of the rest on ';' are checked; the parameter
        /// values themselves are not examined.
        /// </summary>
        private bool IsControlSequence()
        {
            byte[] data = this.sequence.V();
            // first character must be '['
            if (!(data[0] == '[')) return false;

            // remove the first ('[') and last ('X') characters:
            string parameters = ewa.BV(data, 1, data.Length - 1);

            // split into pieces based on ';'
            string[] parts = ewa.Uw(parameters, ";");
            if (parts.Length == 0) return false;

            return true;
        }

        private void Report(string description)
        {
        }

        /// <summary>
        /// The length must match exactly before the bytes are compared, so "[2J" matches "[2J" but
        /// not "[2".
        /// </summary>
        private bool Matches(string text)
        {
            if (!(this.sequence.j() == text.Length))
                return false;
            byte[] current = this.sequence.V();
            byte[] expected = ewa.By(text);

            return ewa.US(current, expected);
        }

        /// <summary>
        /// Clears the collected bytes and any open quote; escaping is true right after an ESC and
        /// false when plain text resumes.
        /// </summary>
        private void Reset(bool escaping)
        {
            this.sequence.B();
            inSequence = escaping;
            inQuotes = false;
        }
    }
}
