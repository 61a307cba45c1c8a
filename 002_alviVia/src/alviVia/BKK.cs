/*
 * Stores a rule type number and an ordered code list. k(code, chars) sets both from a spec, and S,
 * P and C read back the type, one code and the code count.
 */
namespace alviVia {
	
	internal sealed class BKK
		: ede
	{
		private int type;
		private global::alviVia.Bha codes = new global::alviVia.Bha();
		public BKK()
		{
			type = 0;
		}
		public int S()
		{
			return type;
		}
		public void k(int value)
		{
			type = value;
		}
		public string P(int index)
		{
			return (string)codes[index];
		}
		public int C()
		{
			return codes.Count;
		}
		/// <summary>
		/// A leading 'D' means list form with the type in the second character, so "DR" gives type
		/// 3 and the ewa.Bl(chars, 1, ...) result is split on commas and trimmed. Otherwise chars
		/// is taken two characters per code. Each call replaces the earlier codes.
		/// </summary>
		public void k(string code, string chars)
		{
			bool isList = false;
			char kind = code[0];
			if (kind == 'D')
			{
				kind = code[1];
				isList = true;
			}
			k(mapType(kind));
			codes.Clear();
			if (!isList)
			{
				for (int length = chars.Length, i = 0; i < length; i += 2)
				{
					codes.Add(ewa.Bl(chars, i, i + 2));
				}
			}
			else
			{
				chars = ewa.Bl(chars, 1, chars.Length);
				string[] parts = ewa.Uw(chars, ",");
				for (int i = 0; i < parts.Length; i++)
				{
					codes.Add((parts[i]).Trim());
				}
			}
		}
		/// <summary>
		/// Letters match in either case, the digits '1' to '7' map to their own value, and anything
		/// else gives 0.
		/// </summary>
		private int mapType(char kind)
		{
			switch (kind)
			{
				case 'R':
				case 'r':
					return 3;
				case 'C':
				case 'c':
					return 5;
				case 'E':
				case 'e':
					return 1;
				case 'L':
				case 'l':
					return 6;
				case 'P':
				case 'p':
					return 2;
				case '1':
					return 1;
				case '2':
					return 2;
				case '3':
					return 3;
				case '4':
					return 4;
				case '5':
					return 5;
				case '6':
					return 6;
				case '7':
					return 7;
			}
			return 0;
		}
	}
}
