/*
 * Holds a reply code and its message text. Helpers append text to the message and compare a value
 * with the code through JqY.KQ.
 */
using System;

namespace alviVia
{
  /* -----------------------------------
   * ServerReply
   * --------------------------------- */
  internal sealed class hw : Jqr
  {
    public hw()
      : this("", "")
    {
    }

    private String code = "";
    private String message = "";
    public hw(String replyCode, String text)
    {
      this.code = replyCode;
      message = text;
    }

    public void S(String value)
    {
      this.code = value;
    }

    public String n()
    {
      return this.code;
    }

    public void C(String value)
    {
      message = value;
    }

    public String i()
    {
      return message;
    }

    /// <summary>
    /// Y() adds a separating space whenever the message is non-empty, while k() does so only when
    /// addSpace is also true: from "a", Y("b") gives "a b" and k("b", false) gives "ab".
    /// </summary>
    public void Y(String text)
    {
      if (message.Length > 0)
      {
        message += " ";
      }
      message += text;
    }

    public void k(String text, bool addSpace)
    {
      if (message.Length > 0 & addSpace)
      {
        message += " ";
      }
      message += text;
    }

    public bool w(String value)
    {
      return JqY.KQ(value, this.code);
    }
  }
}
