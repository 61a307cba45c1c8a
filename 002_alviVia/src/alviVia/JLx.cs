/*
 * Adds settings, logging and progress reporting to an async XML processor, plus a way to run a
 * configured transform. Flags and counters are kept in protected fields with get/set pairs, and
 * both the sync and async init paths reset them to the same defaults. U dispatches named settings:
 * each either returns the current value as text or stores a new one, and a Transform request
 * splits the TransformOptions string and runs the transform through JLg. Log and progress calls
 * end in lQ and bG, which do nothing here and are meant to be overridden.
 */
using System;
using System.Threading.Tasks;          

namespace alviVia
{ 
  class JLx : AsyncXmlFilterProcessor, JLN
  {
    /// <summary>
    /// IT and Im reset these to defaults: c starts true, j starts at 1 and the rest start false or
    /// zero.
    /// </summary>
    protected internal bool s;
    protected internal bool c;
    protected internal bool b;
    protected internal bool A;
    protected internal bool W;
    protected internal bool Q;
    protected internal int j;
    protected internal long Y;
    protected internal int jtd;
    protected internal int LFd;
    protected internal int d;

    #region Properties and methods

    /// <summary>
    /// Empty hook; Wx sends messages here only when they pass the level check.
    /// </summary>
    public virtual void lQ(string message)
    {
    }
  
    /// <summary>
    /// Empty hook; l, bJ and bp all report progress through it.
    /// </summary>
    public virtual void bG(Int64 offset, Int32 percent, Int32 operation, bool[] flags)
    {
    }

    public bool a()
    {
      return s;
    }

    public void k(bool value)
    {
      s = value;
    }

    public bool o()
    {
      return c;
    }

    public void P(bool value)
    {
      c = value;
    }

    public bool lc()
    {
      return b;
    }

    public void H(bool value)
    {
      b = value;
    }

    public bool lb()
    {
      return W;
    }

    public void u(bool value)
    {
      W = value;
    }

    public bool lA()
    {
      return A;
    }

    public void lK(bool value) { A = value; }
    
    public bool lW()
    {
      return Q;
    }

    public void lI(bool value)
    {
      Q = value;
    }

    public int lQ()
    {
      return j;
    }

    public void E(int value)
    {
      j = value;
    }


    public long lK()
    {
      return Y;
    }

    public void ly(long value)
    {
      Y = value;
    }


    public int lI()
    {
        return this.LFd;
    }

    public void le(int value) { this.LFd = value; }



    public int ly()
    {
      return d;
    }

    public void ll(int value)
    {
      d = value;
    }

    /// <summary>
    /// Passes when level is at or below j; with the default j of 1, levels 0 and 1 are logged and
    /// level 2 is not.
    /// </summary>
    public void Wx(String message ,int level)
    {
      if (level <= j) 
      {
        lQ(message);
      }
    }

    /// <summary>
    /// Scales fraction into the range from start to end: start 20, end 60 and fraction 50 give 20 +
    /// 40*50/100 = 40.
    /// </summary>
    public void l(long offset, int start, int end, int fraction, int operation, bool[] flags)
    {
      Y = offset;
      this.LFd = start;
      d = end;

      jtd = this.LFd + (d-this.LFd)*fraction/100;
      bG(Y,jtd,operation,flags);
    }

    public void bJ(int percent, int operation, bool[] flags)
    {
      jtd = percent;
      bG(Y,jtd,operation,flags);
    }
    
    /// <summary>
    /// Reports the new offset with the last percent stored in jtd, unlike l and bJ, which change
    /// it.
    /// </summary>
    public void bp(long offset, int operation, bool[] flags)
    {
      bG(offset, jtd, operation, flags);
    }

    public void lN(string value) { this.t(value); }
    public String le() { return this.H(); }
    public void lm(String value) { this.u(value); }


    /// <summary>
    /// A stream with available bytes is only announced and never dumped. A failure during that
    /// check is ignored, and the file name or the inline XML is logged instead.
    /// </summary>
    protected internal void w()
    {  
      try
      { /* check to see if we are using a stream */
        if (jrv != null && jrv.Qe() > 0)
        {
          B("Input source is a stream. There are " + jrv.Qe().ToString() + " available bytes.");
          return;
        }
      }catch (Exception)
      {
        /* ah, not using a stream */
      }
      /* if we are using a stream, do not try to display it */

      if (((JY)this).B(this.g()) > 0)
      {
        B(fe("Input file is: ",this.g()));
      }
      else if (((JY)this).B(H()) > 0)
      {
        B("Input XML is:");
        B(H());
        B("End of Input XML.");
      }
    }	

		private async System.Threading.Tasks.Task P(String input, String transformType, String transformOption, String transformExtra, JoP output)
		{ 
			await B(input, transformType, transformOption, transformExtra, output);
		}



		public async System.Threading.Tasks.Task B(String input, String transformType, String transformOption, String transformExtra, JoP output)
		{ 
			// Input counts as a path when the measure is under 256 and no "<" is found; anything
			// else is treated as XML text.
			Boolean isPath = (((JY)this).B(input) < 256 && t(input,"<",0) < 0);
			JLg transformer = new JLg();
			transformer.j(transformType,transformOption,s,c,transformExtra);
	
			if (isPath) 
				await transformer.j(input);
			else 
				await transformer.L(input,true);

			output.M(transformer.i());
		}

    /// <summary>
    /// Same defaults as IT, for the async init path.
    /// </summary>
    public override async System.Threading.Tasks.Task Im()
    {
      await base.Im();
      s = false;
      c = true;
      b = false;
      W = false;
      Q = false;
      A = false;
      j = 1;
      Y = 0;
      jtd = 0;
      this.LFd = 0;
      d = 0;

      F(this);
    }

    public override void IT()
    {
      base.IT();

      s = false;
      c = true;
      b = false;
      W = false;
      Q = false;
      A = false;
      j = 1;
      Y = 0;
      jtd = 0;
      this.LFd = 0;
      d = 0;

      F(this);
    }

    public virtual async System.Threading.Tasks.Task n()
    {
    }

    /// <summary>
    /// Splits the TransformOptions string on commas: "a,b,c" puts a in type, b in option and c in
    /// extra. With no parts it throws, and a missing part leaves its output as it was.
    /// </summary>
    private void M(JoP transformType, JoP transformOption, JoP transformExtra)
    {
      Joe parts = new Joe(); 
      transformType.H(); 
      transformOption.H();

      S(this.hzh.F(),",",(parts));

      if (parts.t() == 0) throw new Jqo(602, "Transform type must not be empty"); 
      transformType.M(parts.mQ(0));

      if (parts.t() > 1)
      {
        transformOption.M(parts.mQ(1));
      }
      if (parts.t() > 2)
      {
        transformExtra.M(parts.mQ(2));
      }
    }


    /// <summary>
    /// A Jqo thrown by IT is caught, so construction still goes ahead.
    /// </summary>
    public JLx(System.Object props, System.Object baseProps) : base(props, baseProps)
		{
      try
      {
		    IT();
      }catch (Jqo)
      { 
      }
	  }

    protected internal override async System.Threading.Tasks.Task<String> U(Jqu setting)
    {
		  // When mx() is false, the transform runs on the setting's value, the result is stored in
		  // c and returned.
		  if (setting.mQ("Transform") && !setting.mx())
		  {
        /* deal with special Transform config settings specified in Transform property string */
        JoP transformType, transformOption, transformExtra;
        transformType = new JoP(); transformOption = new JoP(); transformExtra = new JoP();

        M(transformType,transformOption,transformExtra);

        if (transformType.L() == 0) throw new Jqo(602, "Transform type must not be empty"); 

        X(transformType.F(),transformType);

        await P(setting.mJ(),transformType.F(),transformOption.F(),transformExtra.F(),((JLB)this).c);
        return ((JLB)this).c.F();
		  }	

		  // With mx() true the current value comes back as text; otherwise the new value is stored
		  // and "" is returned. The settings below follow the same pattern.
		  if (setting.mQ("TransformOptions"))
		  {
        if (setting.mx())
        {
          return this.hzh.F();
        }
        this.hzh.M(setting.mJ());
        return "";
		  }	  

		  if (setting.mQ("LogLevel"))
		  {
        if (setting.mx())
          return lQ().ToString();
        E(setting.mZ());
		  }	  
		  else if (setting.mQ("PreserveWhitespace"))
		  {
        if (setting.mx())
          return a().ToString();
        k(setting.mh());
		  }	  
		  else if (setting.mQ("NormalizeLineEndings"))
		  {
        if (setting.mx())
          return o().ToString();
        P(setting.mh());
		  }	 		
		  else if (setting.mQ("ReadFromProgressEvent"))
		  {
        if (setting.mx())
          return lc().ToString();
        H(setting.mh());
		  }	 	
		  else if (setting.mQ("WriteToProgressEvent"))
		  {
        if (setting.mx())
          return lb().ToString();
        u(setting.mh());
		  }	 		
		  else
		  {

        // Names this class does not handle go to the base processor.
        return await base.U(setting);
		  }

      return "";
	  }  
    #endregion
  }
}
