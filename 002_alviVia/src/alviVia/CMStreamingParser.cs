/*
 * Builds the message structure tree from a schema file as the p, h and IA handlers receive start
 * tags, end tags and text. Text is gathered in Info, and the end tags of release, agency, version
 * and messagetype store it. Segments and groups are only recorded after a group named message, or
 * starting with message_, sets level to 0. Open groups and LS loops sit on cmsStack, and each
 * finished structure is attached to its parent or, at the top, given to the JPw through H.
 */
using System;
using System.Threading.Tasks;


namespace alviVia
{
// The schema compiler streaming parser.

/// <exclude/>
internal sealed class CMStreamingParser : oB
{

	public override void p(string uri, string name, string qname, bool StartTag)
	{
		// Cleared on every start tag, so h only reads the text that IA appended since the last
		// start tag.
		this.Info = "";
		
		
		if (JqY.KQ(name, "Include"))
		{
			this.IncludeFile(this.it("href"));
		}
		else if (this.level >= 0)
		{

			if (JqY.KQ(name, "Segment"))
			{
				this.cms = new CMStructure();
				this.GetSegmentInfo();


				// An LS segment opens a loop: it gets ref LS, then LSLoop1 is pushed and level
				// raised. The LS segment and the segments after it become children of that loop
				// until LE closes it.
				if ((this.cms.GetName()!=null)&&(this.cms.GetName().Equals("LS")))
				{
					this.cms.SetRef("LS");
					CMStructure newcms = new CMStructure();
					newcms.SetName("LSLoop1");
					this.level++;
					this.PushCMStructure(newcms);
				}

				CMStructure parent = this.TopCMStructure();
				if (parent!=null)
				{
					parent.AddCMStructure(this.cms);
				}
				else
				{
					this.oParser.H(this.cms);
				}

				// LE has already been added to the loop above it; the loop is then popped and
				// attached to its own parent or to the root. If level falls below zero, there was
				// no open loop and nothing more is done.
				if ((this.cms.GetName()!=null)&&(this.cms.GetName().Equals("LE")))
				{
					this.cms.SetRef("LE");
					if (--this.level<0)
					{
						return;
					}
					this.cms = this.PopCMStructure();
					parent = this.TopCMStructure();
					if (parent!=null)
					{
						parent.AddCMStructure(this.cms);
					}
					else
					{
						this.oParser.H(this.cms);
					}
					this.cms = null;
				}
			}
			else if (JqY.KQ(name, "Group"))
			{
				// The group is pushed before its attributes are read, and the end tag in h pops
				// it, so a group is only attached to its parent once it is complete.
				this.level++;
				
				this.cms = new CMStructure();
				this.PushCMStructure(this.cms);
				this.GetSegmentInfo();
			}

		}
		else // level < 0
		{

			if (JqY.KQ(name, "Group"))
			{
				// The message group itself is never pushed: it only switches recording on, and its
				// end tag takes level from 0 back to -1.
				String messageTypeGroup = Jwq.Y(this.it("name"));
				if (messageTypeGroup.Equals("message") || messageTypeGroup.StartsWith("message_", StringComparison.Ordinal))
				{
					this.level = 0;
					this.cmsStack.Clear();
				}
			}

		}
	}

	public override void h(string uri, string name, string qname, bool EndTag)
	{
		qname = Jwq.Y(qname);

		if (qname.Equals("release"))
		{
			this.release = this.Info.Trim();
		}
		else if (qname.Equals("agency"))
		{
			this.agency = this.Info.Trim();
		}
		else if (qname.Equals("version"))
		{
			this.version = this.Info.Trim();
		}
		else if (qname.Equals("messagetype"))
		{
			this.oParser.g(this.Info.Trim());
		}
		else if (qname.Equals("meta"))
		{
			// GetSchemaInfo needs agency and release, so their end tags must come before the end
			// of meta.
			this.GetSchemaInfo();
		}
		else if (this.level >= 0)
		{


			CMStructure parent = null;

			if (qname.Equals("group"))
			{
				// Example: a group inside the message raised level from 0 to 1, and its end brings
				// it back to 0 and attaches the popped group. The message group's own end brings
				// level to -1 and returns, which stops recording.
				if (--this.level<0)
				{
					return;
				}
				this.cms = this.PopCMStructure();
				parent = this.TopCMStructure();
				if (parent!=null)
				{
					parent.AddCMStructure(this.cms);
				}
				else
				{
					this.oParser.H(this.cms);
				}
				this.cms = null;
			}

		}
	}

	public override async Task Z(string uri, string name, string qname, bool EndTag)
	{
		this.h(uri, name, qname, EndTag);
	}

	public override void IA(String str)
	{
		this.Info += str;
	}


	#region ParseSchema

	private string version;
	private string agency;
	private string release;


	private JPw oParser;
	
	/// <summary>
	/// -1 while outside the message group; otherwise the number of open groups and LS loops.
	/// </summary>
	private int level;

	
	private String Info;

	private string schemafilename;

	private CMStructure cms;

	private ESStreamingParser esParser;

	private JPM codeListParser;


	/// <summary>
	/// The last entry is the innermost open group or loop, which becomes the parent of new
	/// segments.
	/// </summary>
	private Joi cmsStack = new Joi();


	public CMStreamingParser(JPw oparser):  base(null, new Object())
    {
		this.oParser = oparser;
        this.esParser = new ESStreamingParser(oparser);
        this.codeListParser = new JPM(oparser);
        this.level = -1;
		this.cms = null;
	}


    public async Task ParseAsync(String schemafilename)
	{
		// Resetting level, release and agency makes each parse start outside the message group and
		// lets GetSchemaInfo detect values missing from this file.
		this.level = -1;
		this.cms = null;
		this.release = null;
		this.agency = null;
		
		
		await this.Im();
		this.ik(false);

                this.cmsStack.Clear();
		this.schemafilename = schemafilename;
		await this.iF(schemafilename);
    }


    private void IncludeFile(string href)
    {
        // The file is located from Jox.w() of the schema file plus href; any extension other than
        // .segment or .codelist is ignored.
        Jox file = new Jox(new Jox(this.schemafilename).w(), href);
        string lowerHref = Jwq.Y(href);
        if (lowerHref.EndsWith(".segment", StringComparison.Ordinal))
        {
            this.esParser.Parse(file.fX());
        }
        else if (lowerHref.EndsWith(".codelist", StringComparison.Ordinal))
        {
            this.codeListParser.g(file.fX());
        }
    }

    private async Task IncludeFileAsync(string href)
    {
        Jox file = new Jox(new Jox(this.schemafilename).w(), href);
        string lowerHref = Jwq.Y(href);
        if (lowerHref.EndsWith(".segment", StringComparison.Ordinal))
        {
            await this.esParser.ParseAsync(file.fX());
        }
        else if (lowerHref.EndsWith(".codelist", StringComparison.Ordinal))
        {
            await this.codeListParser.L(file.fX());
        }
    }


    private void GetSegmentInfo()
    {
        // Copies name, ref, minOccurs and maxOccurs from the gjo entries into cms; maxOccurs
        // unbounded becomes -1.
        for (int i = 0; i < this.gjo.Count; i++)
        {
            qv attr = (qv)this.gjo[i];

            if (attr.H("name"))
            {
                this.cms.SetName(attr.n());
            }
            else if (attr.H("ref"))
            {
                this.cms.SetRef(attr.n());
            }
            else if (attr.H("minOccurs"))
            {
                this.cms.SetMinOccur(Jwq.w(attr.n()));
            }
            else if (attr.H("maxOccurs"))
            {
                string max = attr.n();
                if (JqY.KQ(max, "unbounded"))
                {
                    this.cms.SetMaxOccur(-1);
                }
                else
                {
                    this.cms.SetMaxOccur(Jwq.w(max));
                }
            }
        }
    }

    private void PushCMStructure(CMStructure cms)
    {
        this.cmsStack.Add(cms);
    }

    private CMStructure TopCMStructure()
    {
        if (this.cmsStack.Count > 0)
        {
            return (CMStructure)this.cmsStack[this.cmsStack.Count - 1];
        }
        return null;
    }

    private CMStructure PopCMStructure()
    {
        CMStructure cms = TopCMStructure();
        if (cms != null)
        {
            this.cmsStack.n(this.cmsStack.Count - 1);
        }
        return cms;
    }

	private void GetSchemaInfo()
	{
		if (this.agency == null || this.release == null)
		{
			throw Jwq.dY("Schema file is missing required information in the <Meta> element.");
		}

		// Example: if Jwq.w yields 4010 from release 004010, the trailing 0 leads to division
		// giving 401, which Jwq.n pads with '0' to width 5 before S.
		if (JqY.KQ(this.agency, "X12"))
		{
			this.oParser.n(0);
			int vers = Jwq.w(this.release);
			if (this.release.EndsWith("0", System.StringComparison.Ordinal))
			{
				vers = vers / 10;
			}
			this.release = Jwq.n(vers, '0', 5);
			this.oParser.S(this.release);
		}
		else
		{
			this.oParser.n(1);
			// For other agencies, version and release are joined; a null version adds nothing
			// under C# concatenation.
			this.release = this.version + this.release;
			this.oParser.S(this.release);
		}
	}
	#endregion
}
}
