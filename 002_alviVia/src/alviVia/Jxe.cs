using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Defines a class for a concrete parser of Schema Exchange Format(SEF). 
	/// </summary>
	internal sealed class Jxe:Jqr {
		private Jtr schema;
		private int section;
		private int textSection;
		/// <summary>
		/// Constructor.
		/// </summary>
		public Jxe() {
			section=-1;
			textSection=-1;
		}
		/// <summary>
		/// Asnychronously parses given string into an internal SDE object whose reference is returned to caller when 
		/// the asynchronous operations completes.
		/// The task completes when al of the data from the reader had been parsed.
		/// </summary>
		/// <param name="text">The string to be parsed</param>
		/// <returns>The parsed SDE internal structures. Awaiting on this asynchronous call returns a reference to the SdeControl object</returns>
		public async Task<Jtr> M(string text) {
			// Parsing from a string closes the reader afterwards; the stream overloads leave the
			// stream to the caller.
			TextReader reader=new StreamReader(new Jaw(text));
			return await ParseAsync(reader,true);
		}

		/// <summary>
		/// Parses given stream object into an internal SDE object.
		/// </summary>
		/// <param name="stream">The stream containing a valid SEF file</param>
		/// <returns>The SDE object containing the parsed data from the given stream</returns>
		public Jtr w(JaJ stream) {
			TextReader reader=new StreamReader(stream);
			return this.Parse(reader,false);
		}
		/// <summary>
		/// Asynchronously parses given stream objet into an internal SDE object whose reference is returned to caller when the 
		/// asynchronous operations completes.
		/// The task completes when al of the data from the reader had been parsed.
		/// </summary>
		/// <param name="stream">The stream containig SEF lines to be parsed</param>
		/// <returns>The parsed SDE internal structures. Awaiting on this asynchronous call returns a reference to the SdeControl object</returns>
		public async Task<Jtr> B(JaJ stream) {
			TextReader reader=new StreamReader(stream);
			return await ParseAsync(reader,false);
		}
		
		/// <summary>
		/// Parses given reader object into an internal SDE object.
		/// </summary>
		/// <param name="reader">The reader containing a valid SEF definition</param>
		/// <param name="close">True if the reader has to be closed in this method, false if there is no need</param> 
		/// <returns>The SDE object containing the parsed data from the given reader</returns>
		private Jtr Parse(TextReader reader,bool close)  {
			int lineNumber=0;
			try {

				string line=null;
				// Section and schema are reset for every parse, so one parser can be reused, but
				// not for parses running at the same time.
				section=-1;
				schema=new Jtr();
				while((line=reader.ReadLine())!=null) {				
					lineNumber++;
					// A line starting with a dot switches the section; blank lines are skipped and
					// count only toward the line number.
					if(line.StartsWith(".", StringComparison.Ordinal)) {
						section=GetSectionType(line);
					} else if(line.Trim().Length>0) {
						ParseLine(line,lineNumber);
					}
				}
				
			} catch(Jqo ) {
				// Errors already raised as parser exceptions pass through unchanged; any other
				// failure is wrapped with the line number.
				throw;
			} catch(Exception e) {
				throw new Jqo(1000,"Error while parsing SEF file at line "+lineNumber+": "+Jqo.B(e));
			} finally {
				if(reader!=null && close)
					reader.Close();	
			}
			return schema;
		}
		
		/// <summary>
		/// Asynchronously parses data from the given reader object into an internal SDE object.
		/// </summary>
		/// <param name="reader">The reader containing a valid SEF definition</param>
		/// <param name="close">True if the reader has to be closed upon completion, false if there is no need</param> 
		/// <returns>A task that completes with the SDE object containing the parsed data from the given reader</returns>
		private async Task<Jtr> ParseAsync(TextReader reader,bool close) {
			int lineNumber=0;
			try {

				string line=null;
				section=-1;
				schema=new Jtr();

				while((line=await reader.ReadLineAsync())!=null) {				
					lineNumber++;
					if(line.StartsWith(".", StringComparison.Ordinal)) {
						section=GetSectionType(line);
					} else if(line.Trim().Length>0) {
						ParseLine(line,lineNumber);
					}
				}
			
			} catch(Jqo ) {
				throw;
			} catch(Exception e) {
				throw new Jqo(1000,"Error while parsing SEF file at line "+lineNumber+": "+Jqo.B(e));
			} finally {
				if(reader!=null && close)
					reader.Close();	
			}
			
			return schema;
		}



		/// <summary>
		/// Determines the type of the new section that this parse is transitionin into.
		/// </summary>
		/// <param name="line">The SEF line to be parsed</param>
		/// <returns>The line tyep</returns>
		private int GetSectionType(string line) {

			// The section name runs from after the dot up to the first space, or to the end of the
			// line.
			int end=line.IndexOf(' ');
			if(end<0)
				end=line.Length;
			string name=JqY.UO(line,1,end).ToUpper(CultureInfo.InvariantCulture);
			if(name.Equals("INI")) {
				return 0;
			} else if(name.Equals("SETS")) {
				return 1;
			} else if(name.Equals("SEGS")) {
				return 2;
			} else if(name.Equals("COMS")) {
				return 3;
			} else if(name.Equals("ELMS")) {
				return 4;
			} else if(name.Equals("CODES")) {
				return 5;
			} else if(name.StartsWith("TEXT", StringComparison.Ordinal)) {
				if(name.EndsWith("SETS", StringComparison.Ordinal)) {
					textSection=0;
				} else if(name.EndsWith("SEGS", StringComparison.Ordinal)) {
					textSection=1;
				} else if(name.EndsWith("COMS", StringComparison.Ordinal)) {
					textSection=2;
				} else if(name.EndsWith("ELMS", StringComparison.Ordinal)) {
					textSection=3;
				} else {
					//unknown
					return 7;
				} 
				return 6;
			} else 
				return 7;
		}
		
		/// <summary>
		/// Parses the given string into an SEF objet.
		/// </summary>
		/// <param name="line">The string to be parsed</param>
		/// <param name="lineNumber">The position of the string in input stream, for reporting error messages</param>
		private void ParseLine(string line,int lineNumber)  {
				
				JxL source=new JxL(line,lineNumber);
				
				// Lines in unknown sections, type 7, fall through every branch and are ignored.
				if(section==0) {
					ParseHeader(line);
				} else if(section==1) {
					schema.V(JxB.w(source));
				} else if(section==2) {
					schema.F(JxB.a(source));
				} else if(section==3) {
					schema.D(JxB.X(source));
				} else if(section==4) {
					schema.S(JxB.Y(source));
				} else if(section==5) {
					schema.k(JxB.R(source));
				} else if(section==6) {
					schema.j(JxB.S(source,textSection));
				}
				
		}
		
		/// <summary>
		/// Parses the header line of the SEF file and sets the schema name, type and version.
		/// </summary>
		/// <param name="line">A string defining the EDI source string</param>
		private void ParseHeader(string line)  {
			// The header needs at least four fields; fewer throws, which the parse loop reports
			// with the line number.
			string[] fields=JqY.k(line,",",true,true);
			schema.t(fields[0].Trim());
			// The type is set before the version because version formatting depends on the schema
			// type.
			schema.i(fields[3].Trim());
			schema.B(fields[2].Trim());
		}

	}
}
