/*
 * TerminalData removes escape sequences from terminal byte streams: Strip walks the bytes and, on
 * byte 27, switches into an escape state in which every byte goes to sequence until IsSequenceEnd
 * reports that the sequence is complete. IsSequenceEnd names the sequence through the helpers
 * IsSequence and HasParameters and passes the name to Report. SetEscape resets the per-sequence
 * state at both boundaries. inEscape and sequence live on the instance, so a sequence cut off at
 * the end of one Strip call carries on into the next call.
 */
namespace alviVia {
  sealed class TerminalData {
    public byte[] Strip(byte[] data) {
      Jqz output = new Jqz();
      // Only the index is reset per call; an escape still open from the previous chunk is finished
      // first, and start then moves past its end.
      start = 0;
      for (int i = 0; i < data.Length; i++) {
        if (this.inEscape) {
          this.sequence.o(data[i]);
          if (this.IsSequenceEnd(data[i])) {
            start = i + 1;
            SetEscape(false);
          }
        } else {
          if ((data[i]) == 27) {
            // The range from start to i is passed to output here, before SetEscape runs, so text
            // ahead of the escape byte is kept.
            output.k(data, start, i);
            SetEscape(true);
          }
        }
      }
      // When the chunk ends inside an escape, the trailing bytes from start are held back rather
      // than passed on.
      if (!this.inEscape) {
        output.k(data, start, data.Length);
      }
      return (output.H());
    }

    // Local Helpers
    private bool IsSequenceEnd(byte value) {
      // After a lone 40 or 41 the matching branches below return false, so the next byte arrives
      // here with a two-byte sequence and ends it.
      if ((this.sequence.D()) == 2) {
        byte first = this.sequence.H()[0];
        if (first == ((byte)40) || first == ((byte)41)) { Report(first == ((byte)40) ? ("Font Set G0") : ("Font Set G1")); return true; }
      }
      // When either title prefix passes the V check, only byte 7 ends the sequence, so every byte
      // before it is swallowed.
      if (this.sequence.V(oscTitle) || this.sequence.V(oscWindowTitle)) {
        return ((value) == 7);
      }
      // Byte 34 toggles quoting, and while quoted no byte ends the sequence; SetEscape clears the
      // flag for the next sequence.
      if (value == ((byte)34)) inQuotes = !inQuotes;
      if (inQuotes) return false;
      string name = "";
      if ((value) == 99) {
        if (IsSequence(("c"))) name = ("Reset Device");
        else if (IsSequence(("[c"))) name = ("Query Device Code");
        else if (this.HasParameters()) name = ("Report Device Code");
      }
      else if ((value) == 110) {
        // These are separate ifs rather than else-ifs, but the strings differ, so at most one of
        // them sets name.
        if (IsSequence(("[5n"))) name = ("Query Device Status");
        if (IsSequence(("[0n"))) name = ("Report Device OK");
        if (IsSequence(("[3n"))) name = ("Report Device Failure");
        if (IsSequence(("[6n"))) name = ("Query Cursor Position");
      }
      else if ((value) == 82) {
        if (this.HasParameters()) name = ("Report Cursor Position");
      }
      else if ((value) == 104) {
        if (IsSequence(("[7h"))) name = ("Enable Line Wrap");
        else if (IsSequence(("[?12h"))) name = ("Text Cursor Enable Blinking");
        else if (IsSequence(("[?25h"))) name = ("Text Cursor Enable Mode Show");
      }
      else if ((value) == 108) {
        if (IsSequence(("[7l"))) name = ("Disable Line Wrap");
        else if (IsSequence(("[?12l"))) name = ("Text Cursor Disable Blinking");
        else if (IsSequence(("[?25l"))) name = ("Text Cursor Enable Mode Hide");
      }
      else if ((value) == 40) {
        if (IsSequence(("("))) return false;
      }
      else if ((value) == 41) {
        if (IsSequence((")"))) return false;
      }
      else if ((value) == 72) {
        if (IsSequence("H")) name = ("Set Tab");
        else if (this.HasParameters()) name = ("Cursor Home");
      }
      else if ((value) == 65) {
        if (this.HasParameters()) name = ("Cursor Up");
      }
      else if ((value) == 66) {
        if (this.HasParameters()) name = ("Cursor Down");
      }
      else if ((value) == 67) {
        if (this.HasParameters()) name = ("Cursor Forward");
      }
      else if ((value) == 68) {
        if (IsSequence(("D"))) name = ("Scroll Down");
        else if (this.HasParameters()) name = ("Cursor Backward");
      }
      else if ((value) == 102) {
        if (this.HasParameters()) name = ("Force Cursor Position");
      }
      else if ((value) == 115) {
        if (IsSequence("[s")) name = ("Save Cursor");
      }
      else if ((value) == 117) {
        if (IsSequence(("[u"))) name = ("Unsave Cursor");
      }
      else if ((value) == 55) {
        // A 55 that is not the whole sequence, as inside "[7h", returns false and stays part of
        // the sequence instead of ending it.
        if (IsSequence(("7"))) name = ("Save Cursor & Attrs");
        else return false;
      }
      else if ((value) == 56) {
        if (IsSequence("8")) name = ("Restore Cursor & Attrs");
        else return false;
      }
      else if ((value) == 114) {
        if (IsSequence("[r")) name = ("Scroll Screen");
        else if (this.HasParameters()) name = ("Scroll Screen");
      }
      else if ((value) == 77) {
        if (IsSequence(("M"))) name = ("Scroll Up");
      }
      else if ((value) == 103) {
        if (IsSequence("[g")) name = ("Clear Tab");
        else if (IsSequence(("[3g"))) name = ("Clear All Tabs");
      }
      else if ((value) == 75) {
        if (IsSequence(("[K"))) name = ("Erase End of Line");
        else if (IsSequence(("[1K"))) name = ("Erase Start of Line");
        else if (IsSequence(("[2K"))) name = ("Erase Line");
      }
      else if ((value) == 74) {
        if (IsSequence(("[J"))) name = ("Erase Down");
        else if (IsSequence(("[1J"))) name = ("Erase Up");
        else if (IsSequence(("[2J"))) name = ("Erase Screen");
      }
      else if ((value) == 105) {
        if (IsSequence(("[i"))) name = ("Print Screen");
        else if (IsSequence(("[1i"))) name = ("Print Line");
        else if (IsSequence(("[4i"))) name = ("Stop Print Log");
        else if (IsSequence(("[5i"))) name = ("Start Print Log");
      }
      else if ((value) == 112) {
        // Ends the sequence without naming it
      }
      else if((value) == 109) {
        if(this.HasParameters()) name = ("Set Attribute Mode");
      }
      else if((value) == 88) {
        if(this.HasParameters()) name = ("Erase Character");
      }
	  else {
		// Any other final byte of a control sequence ends it; other bytes continue the sequence.
		if (value < 64 || value > 126 || this.sequence.D() < 2 || !this.HasParameters()) return false;
	  }
	  
      // Any branch that leaves name empty still ends the sequence, but under this generic label.
      if (name.Length == 0) name = ("Unknown Escape sequence '" + this.sequence.F() + "'");
      Report(name);
      return true;
    }
    private bool HasParameters() {
      byte[] bytes = this.sequence.H();
      // Only sequences whose first byte is 91 count as parameterised; the split then fails only if
      // it yields no parts.
      if ((bytes[0]) != ((byte)91)) return false;
      string text = JqY.UC(bytes, 1, bytes.Length - 1);
      string[] parts = JqY.Qp(text, (";"));
      if (parts.Length == 0) return false;
      return true;
    }
    /// <summary>
    /// Report has an empty body, so the names built above never affect what Strip returns.
    /// </summary>
    private void Report(string name) {
    }
    private bool IsSequence(string text) {
      // A length mismatch returns false before any bytes are converted or compared.
      if ((this.sequence.D()) != text.Length) return false;
      byte[] current = this.sequence.H();
      byte[] expected = JqY.UF(text);
      return JqY.Qr(current, expected);
    }
    private void SetEscape(bool escaping) {
      // This runs when an escape opens and when it closes, so each sequence starts with fresh
      // per-sequence state.
      this.sequence.R();
      this.inEscape = escaping;
      inQuotes = false;
    }

    //Local instance Variables
    Jqz sequence = new Jqz();
    bool inEscape = false;
    /// <summary>
    /// This is the index in the current chunk where the next run of kept text begins.
    /// </summary>
    int start = 0;
    bool inQuotes = false;

    /// <summary>
    /// The two prefixes differ only in their middle byte, and either one selects the byte-7 ending
    /// rule.
    /// </summary>
    static byte[] oscTitle = new byte[3] {(byte)93, (byte)48, (byte)59};
    static byte[] oscWindowTitle = new byte[3] {(byte)93, (byte)50, (byte)59};
  }
}
