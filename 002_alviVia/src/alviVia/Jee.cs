/*
 * Describes one party as a role plus two parallel lists, where types[i] belongs to ids[i]. j(id,
 * type) appends to both lists together, while k(id) and g(type) each reset only their own list to
 * a single entry, so the two counts can differ. j() counts ids only. Indexed reads return "" and
 * indexed writes do nothing when the index is out of range.
 */
namespace alviVia
{
	using System;

	/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId"]/*'/>
	internal sealed class Jee : Jqr
	{
		private Joi ids = new Joi();
		private Joi types = new Joi();
		private String role = "";

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_new"]/*'/>
		public Jee()
		{}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_new2"]/*'/>
		public Jee(bool isInitiator)
		{
			// The role becomes the ebMS 3.0 core namespace with initiator or responder appended.
			// No id or type is added.
			this.role = "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/";
			this.role += isInitiator?"initiator":"responder";
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_new3"]/*'/>
		public Jee(String id, String role)
			: this(id, role, "")
		{ }

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_new4"]/*'/>
		public Jee(String id, String role, String type)
		{
			// Both lists hold exactly one entry after this, even when id or type is empty.
			this.ids.Clear();
			this.ids.Add(id);
			this.role = role;
			this.types.Clear();
			this.types.Add(type);
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_w"]/*'/>
		public String w()
		{
			if(ids.Count > 0)
			{
				return (String)ids[0];
			}

			return "";
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_k"]/*'/>
		public void k(String id)
		{
			this.ids.Clear();
			this.ids.Add(id);
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_j"]/*'/>
		public void j(String id, String type)
		{
			this.ids.Add(id);
			this.types.Add(type);
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_g"]/*'/>
		public String g()
		{
			if(types.Count > 0)
			{
				return (String)types[0];
			}

			return "";
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_g2"]/*'/>
		public void g(String type)
		{
			this.types.Clear();
			this.types.Add(type);
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_P"]/*'/>
		public String P()
		{
			return this.role;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_R"]/*'/>
		public void R(String role)
		{
			this.role = role;
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_j2"]/*'/>
		public int j()
		{
			return this.ids.Count;
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_q"]/*'/>
		public void q(int count)
		{
			this.ids.n(count);
			this.types.n(count);
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_C"]/*'/>
		public String C(int index)
		{
			// Checks the index against ids alone; o checks it against types, since the two lists
			// may have different lengths.
			if(index >= 0 && index < this.ids.Count)
			{
				return (String)this.ids[index];
			}
			
			return "";
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_Y"]/*'/>
		public void Y(int index, String value)
		{
			if(index >= 0 && index < this.ids.Count)
			{
				// An index out of range is ignored, so Y cannot add entries; j(id, type) appends
				// them.
				this.ids.k(value, index);
			}
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_o"]/*'/>
		public String o(int index)
		{
			if(index >= 0 && index < this.types.Count)
			{
				return (String)this.types[index];
			}
			
			return "";
		}
    
		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_w2"]/*'/>
		public void w(int index, String value)
		{
			if(index >= 0 && index < this.types.Count)
			{
				this.types.k(value, index);
			}
		}

		/// <include file='EDI.doc.xml' path='docs/interface[@id="toPartyId_M"]/*'/>
		public void M()
		{
			// Leaves the object as the parameterless constructor makes it: no ids, no types and an
			// empty role.
			this.ids.Clear();
			this.types.Clear();
			this.role = "";
		}
	}
}
