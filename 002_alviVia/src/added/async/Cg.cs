using System.Collections.Generic;

namespace alviVia
{
	/// <summary>
	/// One node of a parsed JSON document: an object member or array item under its parent. The
	/// document root is the element "json"; array items are named after their array.
	/// </summary>
	internal sealed class Cg
	{
		private readonly string name;
		private readonly Cg parent;
		private readonly List<Cg> children = new List<Cg>();
		private Cg next;
		internal string value = "";
		internal int type;

		internal Cg(string name, Cg parent, int type)
		{
			this.name = name;
			this.parent = parent;
			this.type = type;
			if (parent != null)
			{
				if (parent.children.Count > 0) parent.children[parent.children.Count - 1].next = this;
				parent.children.Add(this);
			}
		}

		/// <summary>The name of the node (the member name, or the array's name for an item).</summary>
		public string H()
		{
			return this.name;
		}

		/// <summary>The value of a string, number, true, false or null node ("" for an object or array).</summary>
		public string JJ()
		{
			return this.value;
		}

		/// <summary>The first child, or null.</summary>
		public Cg t()
		{
			return this.children.Count > 0 ? this.children[0] : null;
		}

		/// <summary>The next sibling, or null.</summary>
		public Cg X()
		{
			return this.next;
		}

		/// <summary>The parent, or null for the root.</summary>
		public Cg a()
		{
			return this.parent;
		}

		/// <summary>The child at the index, or null.</summary>
		public Cg cE(int index)
		{
			return index >= 0 && index < this.children.Count ? this.children[index] : null;
		}

		/// <summary>The first child with the name, or null.</summary>
		public Cg ci(string childName)
		{
			foreach (Cg child in this.children)
				if (child.name == childName) return child;
			return null;
		}

		/// <summary>The number of children.</summary>
		public int L()
		{
			return this.children.Count;
		}

		/// <summary>The number of children.</summary>
		public int D()
		{
			return this.children.Count;
		}
	}
}
