using System;
using System.Collections.Generic;

namespace alviVia
{
	/// <summary>
	/// Defines the base class for defining the structure of an EDI transaction set.
	/// </summary>
	internal class Jth : Jqr {
		/// <summary>
		/// Null only for a root structure; set by the child-adding method so each child points back
		/// to the one that owns it.
		/// </summary>
		private Jth parent;
		private int minOccurs;
		private int maxOccurs;
		/// <summary>
		/// Values seen in this code are 1 for a segment, 2 for a loop and 3 for an element; the
		/// reporting and enumerating methods branch on these numbers.
		/// </summary>
		private int structureType;
		private bool informativeOnly;
		/// <summary>
		/// Minus one means the structure belongs to no mutually exclusive group; the enumerator
		/// treats larger IDs as later groups.
		/// </summary>
		private int groupId;
		private IList<Jth> children=new List<Jth>();
		private string tag="";
		private string documentation="";

		/// <summary>
		/// Constructor.
		/// </summary>
		public Jth() {
			// Defaults describe a required segment that occurs exactly once and belongs to no
			// group.
			structureType = 1;
			parent = null;
			minOccurs = 1;
			maxOccurs = 1;
			informativeOnly = false;
			groupId = -1;
		}
		/// <summary>
		/// Clears the contents of a segment/loop structure object.
		/// </summary>
		/// <param name="type">The type of the structure</param> 
		public void n(int type) {
			// Resets every field to the constructor defaults except the type, so a cleared object
			// can be reused as another kind of structure.
			children.Clear();
			tag="";
			documentation="";
			parent=null;
			minOccurs=1;
			maxOccurs=1;
			informativeOnly=false;
			groupId=-1;
			structureType=type;
		}
		/// <summary>
		/// Gets the type of the structure. 
		/// </summary>
		/// <returns>The integer identifier of the structure type</returns>
		public int n() {
			return structureType;
		}
		/// <summary>
		/// Gets the element/segment/loop ID associated with the structure.
		/// </summary>
		/// <returns>The element/segment/loop ID</returns>
		public virtual string es() {
			return "";
		}
		/// <summary>
		/// Gets the tag identifying the segment/loop.
		/// </summary>
		/// <returns>The tag identifying the segment/loop</returns>
		public string S() {
			return tag;
		}
		/// <summary>
		/// Sets the tag identifying the segment/loop.
		/// </summary>
		/// <param name="value">The tag identifying the segment/loop</param>
		public void S(string value) {
			tag = value;
		}
		/// <summary>
		/// Gets the minimum number of times the structure can repeat/occur in a transaction set.
		/// </summary>
		/// <returns>The number of repetitions</returns>
		public int g() {
			return minOccurs;
		}
		/// <summary>
		/// Sets the minimum number of times the structure can repeat/occur in a transaction set.
		/// </summary>
		/// <param name="value">The number of repetitions</param>
		public void g(int value) {
			minOccurs = value;
		}
		/// <summary>
		/// Gets the maximum number of times the structure can repeat/occur in a transaction set.
		/// </summary>
		/// <returns>The number of repetitions</returns>
		public int M() {
			return maxOccurs;
		}
		/// <summary>
		/// Sets the maximum number of times the structure can repeat/occur in a transaction set.
		/// </summary>
		/// <param name="value">The number of repetitions</param>
		public void M(int value) {
			maxOccurs = value;
		}
		/// <summary>
		/// Gets whether the structure is optional or required.
		/// </summary>
		/// <returns>True if the structure is optional, false if it is required</returns> 
		public bool t() {
			// A minimum of zero or less makes the structure optional; a minimum of one or more
			// makes it required.
			return g()<=0;
		}
		/// <summary>
		/// Gets whether the structure is informative only, with no element or embeded segment/loop data.
		/// </summary>
		/// <returns>True if the structure is informative only, false if it can have embedded data</returns> 
		public bool V() {
			return informativeOnly;
		}
		/// <summary>
		/// Sets whether the structure is informative only, with no element or embeded segment/loop data.
		/// </summary>
		/// <param name="value">True is the structure is informative only, false if it can have embedded data</param> 
		public void t(bool value) {
			informativeOnly = value;
		}
		/// <summary>
		/// Gets an ID of a group of structures where each member of the group is mutually exclusive with all the other members. 
		/// </summary>
		/// <returns>The ID of the group the structure belongs, or -1 if the structure is not a member of any group</returns> 
		public int C() {
			return groupId;
		}
		/// <summary>
		/// Sets an ID of a group of structures where each member of the group is mutually exclusive with all the other members. 
		/// </summary>
		/// <param name="value">The group ID </param> 
		public void V(int value) {
			groupId = value;
		}
		/// <summary>
		/// Gets documentation string for this structure.
		/// </summary>
		/// <returns>The documentation string</returns>
		public string L() {
			return documentation;
		}
		/// <summary>
		/// Sets documentation string for this structure.
		/// </summary>
		/// <param name="value">The documentation string</param>
		public void C(string value) {
			documentation = value;
		}
		/// <summary>
		/// Gets the parent structure of this structure.
		/// </summary>
		/// <returns>The parent structure, or null if this is a root structure</returns>
		public Jth H() {
			return parent;
		}
		/// <summary>
		/// Sets the parent structure of this structure.
		/// </summary>
		/// <param name="value">The parent structure object</param>
		protected internal void L(Jth value) {
			parent = value;
		}
		/// <summary>
		/// Gets the number of child structures.
		/// </summary>
		/// <returns>The number of contained structures</returns>
		public int Y() {
			return children.Count;
		}
		/// <summary>
		/// Adds a child structure/element.
		/// </summary>
		/// <param name="child">The structure object to be contained inside this structure</param>
		public void H(Jth child) {
			// The parent link is set before the child is added, so a child that is already owned
			// elsewhere is taken over by this structure.
			child.L(this);
			children.Add(child);
		}
		/// <summary>
		/// Gets the child structure/element at the specified index. 
		/// </summary>
		/// <param name="index">Index of the target child structure</param>
		/// <returns>The child structure/element at the specified index</returns>
		public Jth Y(int index) {
			return children[index];
		}
		/// <summary>
		/// Gets the element reference object in specified index in its collection/set of child elements. 
		/// </summary>
		/// <param name="index">The index</param>
		/// <returns>The element reference object at the specified index</returns>
		public JxN z(int index) { 
			// The cast throws if the child at this index is not an element reference; callers must
			// check the type first.
			return (JxN)Y(index);
		}
		/// <summary>
		/// Gets the segment reference object in specified index in its collection/set of child segments. 
		/// </summary>
		/// <param name="index">The index</param>
		/// <returns>The segment reference object at the specified index</returns>
		public Jti ne(int index) { 
			return (Jti)Y(index);
		}
		/// <summary>
		/// Gets the loop reference object in specified index in its collection/set of child loops. 
		/// </summary>
		/// <param name="index">The index</param>
		/// <returns>The loop reference object at the specified index</returns>
		public JBC nn(int index) { 
			return (JBC)Y(index);
		}
		/// <summary>
		/// Tests whether a child structure is an loop.
		/// </summary>
		/// <param name="index">The index of the child structure</param>
		/// <returns>True if the child at the specified index is a loop, false otherwise</returns>
		public  bool nU(int index ) {
			Jth child=Y(index);
			// The null check guards only against a null entry in the list; an index out of range
			// still throws.
			return child!=null && child.n()==2;
		}
		/// <summary>
		/// Tests whether a child structure is an element.
		/// </summary>
		/// <param name="index">The index of the child structure</param>
		/// <returns>True if the child at the specified index is an element, false otherwise</returns>
		public  bool nA(int index) {
			Jth child=Y(index);
			return child!=null && child.n()==3;
		}
		/// <summary>
		/// Reports an error condition for a required structure that was not found.
		/// </summary>
		/// <param name="listener">Reference to the listener object to report the status to</param>
		/// <param name="setIndex">The ordinal position of the transaction set in the parsed EDI </param>
		/// <param name="segmentName">The name of the troubling segment</param>
		/// <param name="segmentOffset">The child offset in the segment that this loop is contained in, or -1 if not needed</param>
		/// <param name="loopOffset">The child offset within the loop and for selecting child structures within this loop, or -1</param> 
		public void Z(Jgv listener, int setIndex, string segmentName, int segmentOffset, int loopOffset) {
			if(listener==null)return;
			
			string message="The "+(n()==2?"loop":"segment")+
				" "+S()+" with tag "+ es()+" is required, but was not found.";
			
			// The segment name is appended only when it is not empty, giving the message extra
			// context.
			if(!Jwq.j(segmentName)) {
				message=message+"(Error processing segment: "+segmentName+")";
			}
			
			// Type 1 (segment) is reported with code 30; loops and any other type are reported
			// with code 31.
			if(n()==1) {
				listener.c(30,message, setIndex ,segmentName,"000", "3" ,"" ,0, segmentOffset, loopOffset);
			} else {
				listener.c(31,message, setIndex ,segmentName,"000", "I7" ,"" ,0, segmentOffset, loopOffset);
			}
		}

		/// <summary>
		/// Reports error or warning condition having to do with the occurence count of the structure.
		/// </summary>
		/// <param name="listener">Reference to the listener object to report the status to</param>
		/// <param name="count">The count of occurences of the structure found</param>
		/// <param name="setIndex">The ordinal position of the transaction set in the parsed EDI </param>
		/// <param name="segmentName">The name of the troubling segment</param>
		/// <param name="segmentOffset">The child offset in the segment that this loop is contained in, or -1 if not needed</param>
		/// <param name="loopOffset">The child offset within the loop and for selecting child structures within this loop, or -1</param> 
		public void Y(Jgv listener, int count, int setIndex, string segmentName, int segmentOffset, int loopOffset) {
			if(listener==null)return;
			string message=(n()==2?"Loop":"Segment")+" "+S();
			// The too-many error fires only when the count is exactly one above the maximum, so it
			// is reported once per overrun rather than for every extra occurrence; a maximum of
			// zero or less means unbounded.
			if(M()>0 && count==M()+1) {
				message=message+" has more occurences that allowed by schema ("+M().ToString()+")";
				listener.c(32,message, setIndex ,segmentName,"000", n()==2? "4": "5" ,"" ,0, segmentOffset, loopOffset);
			} else if(count<g()) {
				message=message+" has fewer occurences that allowed by schema ("+ g().ToString()+")";
				listener.c(33,message, setIndex ,segmentName,"000", n()==2?"I7": "I8" ,"" ,0, segmentOffset, loopOffset);
			}
		}
		/// <summary>
		/// Stringification of the structure object.
		/// </summary>
		/// <returns>A string</returns>
		public override string ToString() {
			// Example: a structure with ID "N1", minimum 0 and maximum 2 prints as "N1[0,2]".
			return es() + "[" + this.g().ToString() + "," + this.M().ToString() + "]";
		}
		/// <summary>
		/// Returns a representation of the schema stucture object in the internal SDE format used by this component.
		/// </summary>
		/// <returns>An XML structure encapsulated in an SdeElement</returns>
		public virtual oJ ec() {
			return null;
		}
		/// <summary>
		/// Adds the SdeElement objects representing the schema structures or elements that this structure object 
		/// contains. 
		/// </summary>
		/// <param name="element">The SdeElement object to which this structure's children need to be added</param>
		protected internal void nS(oJ element) {
			// Each child adds its own SDE element; a child whose conversion returns null passes
			// null to the add call.
			for(int index=0;index<Y();index++) {
				element.q(Y(index).ec());
			}
		}

	}
}
