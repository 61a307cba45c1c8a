/*
 * Holds three strings behind getters and setters, defaulting to empty strings, and clones itself
 * by shallow member copy.
 */
namespace alviVia {
internal class KerberosMessage : Jqr
{
	protected internal string firstValue;
	protected internal string secondValue;
	protected internal string thirdValue;

	/// <summary>
	/// Starts with empty strings rather than null, so the getters return null only after a setter
	/// stores one.
	/// </summary>
	public KerberosMessage() : this("", "", "")
	{
	}

	public KerberosMessage(string first, string second, string third)
	{
		this.firstValue = first;
		this.secondValue = second;
		this.thirdValue = third;
	}

	public string GetFirstValue()
	{
		return this.firstValue;
	}

	public string GetSecondValue()
	{
		return this.secondValue;
	}

	public string GetThirdValue()
	{
		return this.thirdValue;
	}

	public void SetFirstValue(string value)
	{
		this.firstValue = value;
	}

	public void SetSecondValue(string value)
	{
		this.secondValue = value;
	}

	public void SetThirdValue(string value)
	{
		this.thirdValue = value;
	}

	public override object Clone()
	{
		// Shallow copy; setting a string on the clone leaves the original's fields unchanged.
		return this.MemberwiseClone();
	}
}
}
