using System;
using System.Collections;

namespace alviVia {
	/// <summary>
	/// Untyped list of the async engine (twin of the sync family's Bha). The .NET ArrayList does the
	/// work; the short names are the engine's own spellings of the list operations.
	/// </summary>
	internal class Joi : ArrayList {
		public Joi() {
		}

		public Joi(ICollection items) : base(items) {
		}

		/// <summary>Copies into a Joi, so "(Joi)list.Clone()" holds.</summary>
		public override object Clone() {
			return new Joi(this);
		}

		/// <summary>Number of items.</summary>
		public int k() {
			return Count;
		}

		/// <summary>Replaces the item at index.</summary>
		public void k(object value, int index) {
			this[index] = value;
		}

		/// <summary>Inserts value before index.</summary>
		public void j(object value, int index) {
			Insert(index, value);
		}

		/// <summary>Item at index.</summary>
		public object E(int index) {
			return this[index];
		}

		/// <summary>Item at index.</summary>
		public object Y(int index) {
			return this[index];
		}

		/// <summary>Sets the number of items: cuts the tail, or pads with nulls.</summary>
		public void n(int size) {
			if (size < Count) {
				RemoveRange(size, Count - size);
			} else {
				while (Count < size) Add(null);
			}
		}

		/// <summary>Removes the item at index.</summary>
		public void R(int index) {
			RemoveAt(index);
		}

		/// <summary>Removes the first occurrence of value.</summary>
		public void C(object value) {
			Remove(value);
		}
	}
}
