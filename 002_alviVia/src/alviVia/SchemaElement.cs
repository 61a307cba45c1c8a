using System;

namespace alviVia
{
	/// <summary>
    /// Defines an Element in a Segment.
	/// </summary>
	internal sealed class SchemaElement : Jqr
	{
		/// <summary>
        /// Specifies whether the element is required.
		/// </summary>
		private bool required = false;
		/// <summary>
        /// Specifies whether the element can repeat.
		/// </summary>
		private int repeat = 1;
		/// <summary>
        /// Specifies the minimum length of the element data.
		/// </summary>
		private int minLength;
		/// <summary>
        /// Specifies the maximum length of the element data.
		/// </summary>
		private int maxLength = -1;
		/// <summary>
        /// Specifies the element count.
		/// </summary>
		private int count = 1;
		/// <summary>
        /// Specifies the unique identifier of the element.
		/// </summary>
		private string id = "";
		/// <summary>
        /// Specifies the name of the segment element.
		/// </summary>
		private string name = "";
		/// <summary>
        /// Specifies the description of the segment element.
		/// </summary>
		private string description = "";
		/// <summary>
        /// Specifies the datatype of the element. Can be numeric, string, decimal or int.
		/// </summary>
		private string dataType = "";

		/// <summary>
        /// Specifies the qualifiers for this element.
		/// </summary>
		private Joi qualifiers = new Joi();
        /// <summary>
        /// Specifies the components for this element.
        /// </summary>
        private Joi components = new Joi();
		/// <summary>
        /// Specifies the syntax information for this element.
		/// </summary>
		private Joi syntax = new Joi();

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaElement"/> class.
        /// </summary>
		public SchemaElement()
		{
			// These repeat the field initializers; a maximum of -1 is the default when no length
			// is given, and repeat and count start at 1.
			minLength = 0;
			maxLength = -1;
			required = false;
			repeat = 1;
			count = 1;
		}

		/// <summary>
        /// Specifies the datatype of the element. Can be numeric, string, decimal or int.
		/// </summary>
		public string GetDataType()
		{
			return dataType;
		}

		/// <summary>
        /// Specifies the datatype of the element. Can be numeric, string, decimal or int.
		/// </summary>
		public void SetDataType(string value)
		{
			dataType = value;
		}

		/// <summary>
        /// Specifies the unique identifier of the element.
		/// </summary>
		public string GetId()
		{
			return id;
		}

		/// <summary>
        /// Specifies the unique identifier of the element.
		/// </summary>
		public void SetId(string value)
		{
			id = value;
		}

		/// <summary>
        /// Specifies the name of the segment element.
		/// </summary>
		public string GetName()
		{
			return name;
		}

		/// <summary>
        /// Specifies the name of the segment element.
		/// </summary>
		public void SetName(string value)
		{
			name = value;
		}

		/// <summary>
        /// Specifies the description of the segment element.
		/// </summary>
		public string GetDescription()
		{
			return description;
		}

		/// <summary>
        /// Specifies the description of the segment element.
		/// </summary>
		public void SetDescription(string value)
		{
			description = value;
		}

		/// <summary>
        /// Specifies whether the element is required.
		/// </summary>
		public bool IsRequired()
		{
			return required;
		}

		/// <summary>
        /// Specifies whether the element is required.
		/// </summary>
		public void SetRequired(string value)
		{
			// The value is trimmed and passed through Jwq.Y before matching, and only "1", "yes",
			// "true", "0", "no" and "false" are accepted; anything else throws Jqo 202, so a
			// schema with an unexpected flag fails the whole load.
			string l = Jwq.Y(value.Trim());
			if (l.Equals("1") || l.Equals("yes") || l.Equals("true"))
			{
				required = true;
			}
			else
			{
				if (l.Equals("0") || l.Equals("no") || l.Equals("false"))
				{
					required = false;
				}
				else
				{
					throw new Jqo(202, "Error parsing boolean value.");
				}
			}
		}

		/// <summary>
        /// Specifies whether the element can repeat.
		/// </summary>
		public int GetRepeat()
		{
			return repeat;
		}

		/// <summary>
        /// Specifies whether the element can repeat.
		/// </summary>
		public void SetRepeat(int value)
		{
			repeat = value;
		}

		/// <summary>
        /// Specifies the minimum length of the element data.
		/// </summary>
		public int GetMinLength()
		{
			return minLength;
		}

		/// <summary>
        /// Specifies the minimum length of the element data.
		/// </summary>
		public void SetMinLength(int value)
		{
			minLength = value;
		}

		/// <summary>
        /// Specifies the maximum length of the element data.
		/// </summary>
		public int GetMaxLength()
		{
			return maxLength;
		}

		/// <summary>
        /// Specifies the maximum length of the element data.
		/// </summary>
		public void SetMaxLength(int value)
		{
			maxLength = value;
		}

		/// <summary>
        /// Specifies the element count.
		/// </summary>
		public int GetCount()
		{
			return count;
		}

		/// <summary>
        /// Specifies the element count.
		/// </summary>
		public void SetCount(int value)
		{
			count = value;
		}

		/// <summary>
        /// Indicates whether or not there are any components for this element.
		/// </summary>
		public bool HasComponents()
		{
			return components.Count > 0;
		}

		/// <summary>
        /// The number of components present.
		/// </summary>
		public int GetComponentCount()
		{
			return components.Count;
		}

		/// <summary>
        /// Retrieves the specified component.
		/// </summary>
		public SchemaElement GetComponent(int index)
		{
			// Out-of-range indexes return null instead of throwing, so callers must check the
			// result.
			if (index < 0 || (index >= components.Count))
			{
				return null;
			}
			return (SchemaElement)components[index];
		}

		/// <summary>
        /// Stores the specified component.
		/// </summary>
		public void AddComponent(SchemaElement component)
		{
			// Adding a component clears the data type, so a composite element reports an empty
			// data type even if a "datatype" key was read earlier.
			components.Add(component);
			dataType = "";
		}

		/// <summary>
		/// Qualifiers are kept in the order they are added, whether inline or resolved by
		/// reference.
		/// </summary>
		public void AddQualifier(Jtw qualifier)
		{
			qualifiers.Add(qualifier);
		}

		public int GetQualifierCount()
		{
			return qualifiers.Count;
		}

		/// <summary>
		/// Out-of-range indexes return null, matching GetComponent.
		/// </summary>
		public Jtw GetQualifier(int index)
		{
			if (index < 0 || (index >= qualifiers.Count))
			{
				return null;
			}
			return (Jtw)qualifiers[index];
		}

		/// <summary>
        /// Specifies the syntax information for this element.
		/// </summary>
		public void SetSyntax(Joi value)
		{
			// The list is stored as given, so a later change to the passed list shows through this
			// element.
			syntax = value;
		}

		/// <summary>
        /// Specifies the syntax information for this element.
		/// </summary>
		public Joi GetSyntax()
		{
			return syntax;
		}
	}
}
