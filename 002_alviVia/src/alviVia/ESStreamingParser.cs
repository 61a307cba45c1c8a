/*
 * Reads a .segment file and registers its segment, data and composite definitions with the JPw.
 * levelStack records which kind of element is open (0 root, 3 segment, 1 data, 2 composite). desc
 * is the node being built, elem its parent, and parents holds older ancestors. A finished data or
 * composite node goes to M or into its parent, depending on Jwq.j of its name, and a finished root
 * segment goes to V.
 */
using System;
using System.Xml.Schema;
using System.Threading.Tasks;


namespace alviVia
{
	using Array = System.Array;

// The schema compiler simple type streaming parser.
internal sealed class ESStreamingParser : oB
{

	public override void p(string uri, string name, string qname, bool StartTag)
	{

		int level = this.TopLevel();
		String name2 = Jwq.Y(name);
		
		if (name2.Equals("data"))
		{
			// The enclosing parent is saved so that returning from a nested definition restores it.
			this.parents.Push(this.elem);
			this.elem = this.desc;
			this.desc = new CMStructure();
			this.PushLevel(1);
			
			this.GetInfo();
		}
		else if (name2.Equals("composite"))
		{
			this.parents.Push(this.elem);
			this.elem = this.desc;
			this.desc = new CMStructure();
			this.PushLevel(2);
			this.GetInfo();
		}
		else if (name2.Equals("segment"))
		{
			// Only a segment opened at the root level is built; a nested one is counted in
			// ignoredSegments so that its end tag is skipped as well.
			if (level == 0)
			{
				this.elem = null;
				this.desc = new CMStructure();
				this.PushLevel(3);
				this.GetInfo();
			}
			else
			{
				this.ignoredSegments++;
			}
		}
	}

	public override void h(string uri, string name, string qname, bool EndTag)
	{
		String qname2 = Jwq.Y(qname);
		
		if (qname2.Equals("data"))
		{
			if (this.desc != null)
			{
				if (!Jwq.j(this.desc.GetName()))
				{
					this.oParser.M(this.desc);
				}
				else
				{
					this.elem.AddCMStructure(this.desc);
				}
				// Climbs one level. Example: segment S, then data D; at D's end, D goes to M or
				// into S, desc becomes S again, and elem becomes the null pushed when D started.
				this.desc = this.elem;
				this.elem = this.parents.Count > 0 ? this.parents.Pop() : null;
				this.PopLevel();
			}
		}
		else if (qname2.Equals("composite"))
		{
			if (this.desc != null)
			{
				if (!Jwq.j(this.desc.GetName()))
				{
					this.oParser.M(this.desc);
				}
				else
				{
					this.elem.AddCMStructure(this.desc);
				}
				this.desc = this.elem;
				this.elem = this.parents.Count > 0 ? this.parents.Pop() : null;
				this.PopLevel();
			}
		}
		else if (qname2.Equals("segment"))
		{
			// Ends of skipped nested segments only decrement the counter, leaving desc and the
			// levels untouched.
			if (this.ignoredSegments > 0)
			{
				this.ignoredSegments--;
			}
			else
			{
				// Registers the segment taken at the root level, and clears both references for the
				// next one.
				this.oParser.V(this.desc);
				this.PopLevel();
				this.desc = this.elem = null;
			}
		}
    }

	public override async Task Z(string uri, string name, string qname, bool EndTag)
	{
		this.h(uri, name, qname, EndTag);
	}


/// <exclude/>
public void Parse(String str)
{
	
    // The base level 0 is pushed so that a segment at the root passes the check in p.
    this.levelStack.Clear();
    this.PushLevel(0);
    this.desc = null;
    this.elem = null;
    this.parents.Clear();
    this.ignoredSegments = 0;
    this.IT();
    this.ik(false);
    this.iH(str);
}

/// <exclude/>
public async Task ParseAsync(String str)
{
	
	this.levelStack.Clear();
        this.PushLevel(0);
        this.desc = null;
        this.elem = null;
        this.parents.Clear();
        this.ignoredSegments = 0;
        await this.Im();
        this.ik(false);
        await this.iF(str);
}

public int TopLevel()
{
    // An empty stack counts as the root level.
    if (this.levelStack.Count == 0)
    {
        return 0;
    }
    return (int)this.levelStack[this.levelStack.Count - 1];
}

public void PushLevel(int i)
{
    this.levelStack.Add(i);
}

public void PopLevel()
{
    if (this.levelStack.Count > 0)
    {
        this.levelStack.n(this.levelStack.Count - 1);
    }
}

private void GetInfo()
{
	// Maps the gjo entries to desc fields; maxOccurs unbounded becomes -1 and other entries are
	// ignored.
	if (this.desc != null)
	{
		for (int i = 0; i < this.gjo.Count; i++)
		{
			qv attr = (qv)this.gjo[i];

			if (attr.H("name"))
			{
				this.desc.SetName(attr.n());
			}

            else if (attr.H("info"))
            {
                this.desc.SetInfo(attr.n());
            }
            else if (attr.H("type"))
            {
                this.desc.SetDataType(attr.n());
            }
            else if (attr.H("minLength"))
            {
                this.desc.SetMinLength(Jwq.w(attr.n()));
            }
            else if (attr.H("maxLength"))
            {
                this.desc.SetMaxLength(Jwq.w(attr.n()));
            }
            else if (attr.H("ref"))
            {
                this.desc.SetRef(attr.n());
            }
            else if (attr.H("nodeName"))
            {
                this.desc.SetNodeName(attr.n());
            }
            else if (attr.H("mergedEntries"))
            {
                this.desc.SetMergedEntries(Jwq.w(attr.n()));
            }
            else if (attr.H("minOccurs"))
            {
                this.desc.SetMinOccur(Jwq.w(attr.n()));
            }
            else if (attr.H("maxOccurs"))
            {
                string max = attr.n();
                if (JqY.KQ(max, "unbounded"))
                {
                    this.desc.SetMaxOccur(-1);
                }
                else
                {
                    this.desc.SetMaxOccur(Jwq.w(max));
                }
            }
        }
    }


}
	
	


	private JPw oParser;
	private Joi levelStack = new Joi();
	private CMStructure elem = null;    //Element in the parser
	private CMStructure desc = null;    //Element descriptor in the parser
	private System.Collections.Generic.Stack<CMStructure> parents = new System.Collections.Generic.Stack<CMStructure>();
	private int ignoredSegments = 0;



	public ESStreamingParser(JPw mapper):  base(null, new Object())
    {
		this.oParser = mapper;
		this.elem = null;
		this.desc = null;
	}
}
}
