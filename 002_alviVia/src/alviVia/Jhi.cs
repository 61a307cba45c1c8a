/*
 * Reads from a byte array that is handled by the JYr base class. It splits the data into lines,
 * fixed-length strings or numeric tokens, using a() to read one byte and j() to seek back.
 * IOExceptions are rethrown as Jqo with code 3002.
 */
using System;
using System.IO;
namespace alviVia
{
	internal sealed class Jhi:JYr       
	{
		public Jhi(byte[] data):base(data)        
		{
		}
		public string R()        
		{
			byte[] line = this.D();
			return line != null?JqY.UQ(line):null;
		}
		
		public byte[] D()        
		{
			return this.E(false);
		}
		
		/// <summary>
		/// Returns null only when the data is already at its end. A line ends at LF, CR, or CR LF,
		/// and the terminator is consumed. It is copied into the result only when keepLineBreak is
		/// true.
		/// </summary>
		public byte[] E(bool keepLineBreak)        
		{
			Jqz line = new Jqz();
			try
			{
				int current = this.a();
				if (current == - 1)
				{
					return null;
                }
				while (current != - 1)
				{
					if (current == 13)
					{
						if (keepLineBreak != false)
						{
							Jhd.C(line, current);
                        }
						// If the byte after a CR is not LF, seeking back to this saved position
						// leaves that byte to be read next.
						long position = base.D();
						if (this.a() != 10)
						this.j(position);
						else if (keepLineBreak != false)
						{
							Jhd.C(line, 10);
                        }
						break;
                    }
					else if (current == 10)
					{
						if (keepLineBreak != false)
						{
							Jhd.C(line, current);
                        }
						break;
					}
					
					Jhd.C(line, current);
					current = this.a();
                }
			}
			catch (IOException ex)
			{
				throw new Jqo(ex, 3002, "Read file error.");
			}
			return line.H();
		}

		/// <summary>
		/// Returns null when length is 0 or less or when nothing is read. Otherwise it converts
		/// only the bytes that were actually read.
		/// </summary>
		public async System.Threading.Tasks.Task<string> P(int length)        
		{
			if (length <= 0)
			{
				return null;
			}
			byte[] buffer = new byte[length];
			try
			{
				int count = await this.i(buffer);
				return count <= 0?null:JqY.US(buffer, 0, count);
			}
			catch (IOException ex)
			{
				throw new Jqo(ex, 3002, "Read file error.");
			}
		}

        /// <summary>
        /// Collects a run of '+', '-', '.' and digit bytes without checking whether they form a
        /// valid number. It returns null only when the data is already at its end.
        /// </summary>
        public string H()
		{
			Jqz number = new Jqz();
			try
			{
				int current = this.a();
				if (current == - 1)
				{
					return null;
				}
				while (current != - 1)
				{
					bool isNumberChar;
					if (current == 43 || current == 45 || current == 46 || current >= 48 && current <= 57)
					{
						isNumberChar = true;
					}
					else
					{
						isNumberChar = false;
                    }
					if (isNumberChar)
					{
						Jhd.C(number, current);
						current = this.a();
                    }
					else
					{
						// Steps back one byte so that the character ending the run stays unread.
						this.j(base.D() - 1L);
						break;
					}
				}
			}
			catch (IOException ex)
			{
				throw new Jqo(ex, 3002, "Read file error.");
			}
			return number.F();
		}
    }
}
