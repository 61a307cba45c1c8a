/*
 * Maps the tokens of a listing line, split on the separators " ;", onto field names taken from a
 * key string. Y() turns the keys into fieldNames. R() walks a line's tokens alongside those names,
 * storing the filename, joining filetime tokens and parsing filesize, and the getters return the
 * stored values.
 */
using System;
using System.Net.Sockets;
using System.ComponentModel.Design;
using System.Security;

namespace alviVia
{
  /* -----------------------------------
   * DirectoryParser
   * --------------------------------- */
  internal sealed class hM
  {
    private String[] fieldNames = null;
    private String KEY_NAMES = null;
    private bool isDone = false;
    private long getSize = 0;
    private String getModDate = "";
    private String getName = "";

    internal hM(String keys)
    {
      Y(keys);
    }

    public String X()
    {
      return KEY_NAMES;
    }

    /// <summary>
    /// Key tokens are trimmed and kept in order; KEY_NAMES keeps the unsplit string.
    /// </summary>
    public void Y(String keys)
    {
      Joi dictionary = new Joi();
      Joh dictionary2 = new Joh(keys, " ;");
      while (dictionary2.i())
      {
        String item = dictionary2.E();
        item = item.Trim();
        dictionary.Add(item);
      }
      fieldNames = (String[])dictionary.ToArray(typeof(String));
      KEY_NAMES = keys;
    }

    public bool w()
    {
      return isDone;
    }

    public long n()
    {
      return getSize;
    }

    public String C()
    {
      return this.getModDate;
    }

    public String j()
    {
      return getName;
    }

    /// <summary>
    /// Only the date is reset per line, so name and size keep the previous line's values when a
    /// line lacks them. Tokens beyond the last key are ignored, and a non-numeric filesize token
    /// makes long.Parse throw.
    /// </summary>
    public void R(String line)
    {
      Joh dictionary = new Joh(line, " ;");
      this.getModDate = "";
      for (int i = 0; (i < fieldNames.Length) && dictionary.i(); i++)
      {
        String item = dictionary.E();
        String s2 = fieldNames[i];
        if (JqY.KQ(s2, "filename"))
        {
          getName = item;
        }
        else if (JqY.KQ(s2, "filetime"))
        {
          // A date spread over several tokens, with more than one "filetime" key, is joined with
          // single spaces. It is cleared at the start of each line.
          if (this.getModDate.Length > 0)
          {
            this.getModDate += " ";
          }
          this.getModDate += item;
        }
        else if (JqY.KQ(s2, "filesize"))
        {
          getSize = long.Parse(item);
        }
      }
    }
  }
}
