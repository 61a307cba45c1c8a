namespace alviVia
{
	/// <summary>The ebMS party of an AS4 message (From or To): its party ids with their types and its role (twin of the async Jee).</summary>
	internal sealed class Bdd : ede
	{
		private Bha ids = new Bha();
		private Bha types = new Bha();
		private string role = "";

		public Bdd()
		{
		}

		/// <summary>The role is the ebMS 3.0 core namespace followed by "initiator" or "responder".</summary>
		public Bdd(bool isInitiator)
		{
			role = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/" + (isInitiator ? "initiator" : "responder");
		}

		/// <summary>The first party id ("" when there is none).</summary>
		public string S() { return C(0); }
		/// <summary>The type of the first party id.</summary>
		public string j() { return M(0); }
		public string Y() { return role; }
		public void H(string value) { role = value; }
		public int F() { return ids.Count; }

		/// <summary>Adds a party id with its type.</summary>
		public void o(string id, string type)
		{
			ids.Add(id);
			types.Add(type);
		}

		/// <summary>Drops the party ids, their types and the role.</summary>
		public void o()
		{
			ids.Clear();
			types.Clear();
			role = "";
		}

		/// <summary>Sets the number of party ids (and of their types).</summary>
		public void o(int count)
		{
			ids.j(count);
			types.j(count);
		}

		/// <summary>The party id at index ("" out of range).</summary>
		public string C(int index) { return index >= 0 && index < ids.Count ? (string)ids[index] ?? "" : ""; }
		/// <summary>The type of the party id at index ("" out of range).</summary>
		public string M(int index) { return index >= 0 && index < types.Count ? (string)types[index] ?? "" : ""; }
		/// <summary>Sets the party id at index (out of range is ignored).</summary>
		public void B(int index, string value) { if (index >= 0 && index < ids.Count) ids.o(value, index); }
		/// <summary>Sets the type of the party id at index (out of range is ignored).</summary>
		public void n(int index, string value) { if (index >= 0 && index < types.Count) types.o(value, index); }

		public override object Clone()
		{
			Bdd copy = (Bdd)MemberwiseClone();
			copy.ids = (Bha)ids.Clone();
			copy.types = (Bha)types.Clone();
			return copy;
		}
	}
}
