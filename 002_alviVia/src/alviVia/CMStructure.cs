/*
 * Holds one node of the schema tree with its occurrence and length limits, data type, info text,
 * merge count and children. The parsers use it for segments, groups, loops, data elements and
 * composites. The child list is created on the first AddCMStructure, so GetCMStructures returns
 * null for a node that never received a child.
 */
using System;


namespace alviVia
{
	using Array = System.Array;

internal sealed class CMStructure : Jqr
{

	private String name;
	private String @ref;
	private String nodeName;
	private String type;

	private Joi children;

	/// <summary>
	/// Defaults are one occurrence, lengths 0 to 1 and a merge count of 1; the parsers store
	/// maxOccurs unbounded as -1.
	/// </summary>
	private int minOccur = 1;
	private int maxOccur = 1;
    private int minLength = 0;
    private int maxLength = 1;



	private String info;

    private int mergedEntries = 1;



    public CMStructure()
    {
    }



    public String GetName()
    {
        return this.name;
    }

    public void SetName(String name)
    {
        this.name = name;
    }



	public String GetRef()
	{
		return this.@ref;
	}

	public void SetRef(String @ref)
	{
		this.@ref = @ref;
	}




	public String GetNodeName()
	{
		return this.nodeName;
	}

	public void SetNodeName(String nodeName)
	{
		this.nodeName = nodeName;
	}




    public int GetMinOccur()
    {
        return this.minOccur;
    }

    public void SetMinOccur(int minOccur)
    {
        this.minOccur = minOccur;
    }

    public int GetMaxOccur()
    {
        return this.maxOccur;
    }

    public void SetMaxOccur(int maxOccur)
    {
        this.maxOccur = maxOccur;
    }




    public int GetMinLength()
    {
        return this.minLength;
    }

    public void SetMinLength(int minLength)
    {
        this.minLength = minLength;
    }

    public int GetMaxLength()
    {
        return this.maxLength;
    }

    public void SetMaxLength(int maxLength)
    {
        this.maxLength = maxLength;
    }




	public String GetDataType()
	{
		return type;
	}

	public void SetDataType(String type)
	{
		this.type = type;
	}





    public int GetMergedEntries()
    {
        return this.mergedEntries;
    }

    public void SetMergedEntries(int mergedEntries)
    {
        this.mergedEntries = mergedEntries;
    }




	public Joi GetCMStructures()
	{
		return this.children;
	}





	public String GetInfo()
	{
		return this.info;
	}

	public void SetInfo(String info)
	{
		this.info = info;
	}




	public void AddCMStructure(CMStructure cms)
	{
		if (this.children == null)
		{
			this.children = new Joi();
		}
		this.children.Add(cms);
	}



	public bool HasChildren()
	{
		return this.children!=null && this.children.Count>0;
	}

	/// <summary>
	/// A node with children takes the ref or name of its first child, recursively. For example,
	/// LSLoop1, whose first child is the segment with ref LS, yields LS, from which Schema builds
	/// LSLoop.
	/// </summary>
	public String GetRefOrName()
	{
		if (HasChildren())
		{
			return ((CMStructure)this.children[0]).GetRefOrName();
		}
		if (GetRef()!=null)
			return GetRef();
		return GetName();
	}

	/// <summary>
	/// Output naming order: node name first, then ref, then name.
	/// </summary>
	public String GetNodeNameOrRefOrName()
	{
		if (GetNodeName() != null)
			return GetNodeName();
		if (GetRef()!=null)
			return GetRef();
		return GetName();
	}

	public override String ToString()
	{
		// Falls back to the default object text when JqY.bL holds for both ref and name.
		if (!JqY.bL(GetRef()))
			return GetRef();
		if (!JqY.bL(GetName()))
			return GetName();
		return base.ToString();
	}
}
}
