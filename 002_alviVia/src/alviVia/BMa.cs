/*
 * Splits a character stream into tokens for a parser, with one character of lookahead and line and
 * column tracking for error messages. w returns null once end of input has been seen, the body of
 * a single-quoted string, or a token started by the next non-skipped character. Y and X wrap w
 * with checks that throw parse errors naming what was expected. Peek and Read share the peeked
 * slot, so a peeked character is handed out by the next Read instead of being read again. X()
 * closes the reader.
 */
using System.IO;

using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDI.eancom;

namespace alviVia {
  internal sealed class BMa: ede
  {
    public BMa() {
      this.column = -1;
      line = 1;
      atEnd = false;
      peeked = '\0';
    }
    /// <summary>
    /// Only this constructor creates a reader; the parameterless one leaves it null.
    /// </summary>
    public BMa(BSi stream) {
      reader = new StreamReader(stream);
      this.column = -1;
      line = 1;
      atEnd = false;
      peeked = '\0';
    }
    public void X() {
      if( reader != null ) {
        try {
          reader.Close();
        }
        catch( IOException ) {
          //If we could not clean up the stream let it be...
        }
        // Nulling the reader makes a second X() call do nothing.
        reader = null;
      }
    }
    public string Y( string expected ) {
      string result = w();
      V( result,  expected );
      return result;
    }
    public string w() {
      try {
        if(C()) {
          return null;
        }
        n();
        char c = Read();
        // A single quote opens a quoted string; the quote itself is dropped and the body is
        // returned, e.g. 'ab c' gives ab c.
        if( c == '\'' ) {
          return ReadQuotedString();
        }
        return ReadToken( c );
      }
      catch( IOException e ) {
        throw new ewr( e );
      }
    }
    public void n() {  //Skip whitespace.
      while( !C() ) {
        char c = Peek();
        if( C() ) {
          return;
        }
        if( !BLw.Y( c ) ) {
          return;
        }
        Read();
      }
    }
    public bool o( char c ) { //Check to see if this is a separator char.
      if( BLw.nS( c ) || BLw.np( c) || c == '.' ) {
        return false;
      }
      return true;
    }
    public bool g( string s, string chars ) { //Check to see if this string is in the existing chars
      if( BLw.n( s ) ) {
        return false;
      }
      return ewa.UT( s, chars );
    }
    public bool C() {
      return atEnd;
    }
    public void V( string s, string expected ) {
      if( BLw.n( s ) ) {
        ThrowPrematureEnd( expected );
      }
    }

    public void X( string result, string expected ) {
      if( BLw.n( result ) ) {
        ThrowPrematureEnd( expected );
      }
      if( !ewa.UT( result, expected ) ) {
        ThrowExpected( expected, result );
      }
    }
    /// <summary>
    /// A quote always ends the string, with no escape form; reaching end of input first throws a
    /// premature-end error.
    /// </summary>
    private string ReadQuotedString() {
      string result = "";
      while( true ) {
        char c = Read();
        if( C() ) {
          ThrowPrematureEnd( "quoted string" );
        }
        if( c == '\'' ) {
          break;
        }
        result += c;
      }
      return result;
    }
    /// <summary>
    /// A prefix that o() counts as a separator is returned alone. Otherwise characters are appended
    /// until whitespace, another separator or end of input, and the stopping character is only
    /// peeked so the next w call starts with it.
    /// </summary>
    private string ReadToken( char prefix ) {
      string result = prefix + "";
      if( o( prefix ) ) {
        return result;
      }
      while( true ) {
        char c = Peek(); //Just peek.
        if( C() ) {
          break;
        }
        if( BLw.Y( c ) || o( c ) ) {
          break;
        }
        result += c;
        Read();
      }
      return result;
    }
    private char Peek() { //Peek a character without incrementing position.
      if( peeked != '\0' ) {
        return peeked;
      }
      int ul = reader.Read();
      if( ul < 0 ) {
        atEnd = true;
        return '\0';
      }
      else {
        // Line is counted when a newline is peeked, so an error raised after peeking one already
        // reports the next line.
        if( ul == '\n' ) {
          line++;
          this.column = -1;
        }
        peeked = (char)ul;
        return peeked;
      }
    }
    private char Read() { //Read a character
      // A zero peeked value means the slot is empty; a stored character is consumed before the
      // stream is read.
      char c = peeked;
      peeked = '\0';
      if( c != '\0' ) {
        this.column++;
        return c;
      }
      if( atEnd )
        return '\0';
      int ul = reader.Read();
      if( ul < 0 ) {
        atEnd = true;
        return '\0';
      }
      else {
        if( ul == '\n' ) {
          line++;
          this.column = -1;
        }
        this.column++;
        return (char) ul;
      }
    }
    private void ThrowExpected( string expected, string found ) {
      this.ThrowParseError("Expected '" + expected + "' but found '" + found + "'.");
    }
    private void ThrowPrematureEnd( string expected ) {
      this.ThrowParseError("Premature end of file while parsing " + expected + ".");
    }
    private void ThrowParseError( string msg ) {
      msg += " Line " + line + ", Column " + this.column + ".";
      throw BLw.nU(msg);
    }
        
    private TextReader reader;
    private char peeked = '\0';
    private int column; //Character position within the line.
    private int line; //Line number.
    private bool atEnd;
  }
}
