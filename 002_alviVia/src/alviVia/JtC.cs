using System;
namespace alviVia
{
	/// <summary>
	/// Defines the enumerator class for SEF structure that allows you to step through the 
	/// all the contained elements/segments/loops in a structure object.
	/// </summary>
	internal sealed class JtC:Jqr {
		/// <summary>
		/// The structure whose children this enumerator walks; the current child is the one at the
		/// index.
		/// </summary>
		private Jth structure;
		/// <summary>
		/// Links back to the enumerator of the enclosing structure, so group matches can be
		/// searched outward.
		/// </summary>
		private JtC parent;
		private int index;
		/// <summary>
		/// Occurrences of the current child seen so far; reset whenever the index moves.
		/// </summary>
		private int count;
		/// <summary>
		/// Constructor.
		/// </summary>
		public JtC() {
			parent=null;
			structure=null;
			index=0;
			count=0;
		}
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="parentEnumerator">The parent enumerator, or null if this is an enumerator object for a root structure</param>
		/// <param name="target">The structure object that with which the enumerator is associated</param>
		/// <param name="start">The initial index of the member where this enumerator will start in the given structure/member set</param>
		public JtC(JtC parentEnumerator,Jth target,int start) {
			parent=parentEnumerator;
			structure=target;
			index=start;
			count=0;
		}
		/// <summary>
		/// Advances the iterator to the next element in its associated structure set and records reference to the element in
		/// the "current" property.
		/// </summary>
		/// <returns>True if there is another element, false if there are no more elements.</returns>
		public bool k() {
			// The count is reset before the bounds test, so moving past the end still clears it.
			index++;
			count=0;
			return index<structure.Y();
		}
		/// <summary>
		/// Tests whether the enumerated structure is a loop structure.
		/// </summary>
		/// <returns>True if it is a loop, false otherwise</returns>
		public bool P() {
			return structure.n()==2;
		}
		/// <summary>
		/// Tests whether the enumerated structure is a simple element.
		/// </summary>
		/// <returns>True if it is a simple element, false otherwise</returns>
		public bool H() {
			return structure.n()==3;
		}
		/// <summary>
		/// Gets the ID of the current element.
		/// </summary>
		/// <returns>The identifier of the current element</returns>
		public string u() {
			// Out-of-range index returns an empty ID rather than throwing, which lets callers
			// compare without checking bounds.
			if(index>=0 && index<structure.Y()) {
				return structure.Y(index).es();
			} else return "";
		}
		/// <summary>
		/// Gets the maximum number of occurences of the current element.
		/// </summary>
		/// <returns>The maximum occurence allowed by the schema</returns>
		public int E() {
			if(index>=0 && index<structure.Y()) {
				return structure.Y(index).M();
			} else
				return 0;
		}
		/// <summary>
		/// Gets the group ID of the current element. No element in a structure may mutually exclusive with any other 
		/// element of same 'group id'.
		/// </summary>
		/// <returns>The current element's group ID or -1 if it is not member of any group</returns>
		public int B() {
			if(index>=0 && index<structure.Y()) {
				return structure.Y(index).C();
			} else
				return -1;
		}
		/// <summary>
		/// Tests whether the current element's name matches the given string.
		/// </summary>
		/// <param name="id">The ID to test, e.g. 'ISA' or '4310'.</param>
		/// <returns>True if it's a match, false otherwise</returns>
		public bool E(string id) {
			return u().Equals(id);
		}
		/// <summary>
		/// Gets the tag of the current segment. If the current element is not a segment, empty string is returned. 
		/// </summary>
		/// <returns>The tag. e.g. 'ISA', or an empty string if current element is not a segment</returns>
		public string L() {
			if(index>=0 && index<structure.Y()) {
				// The cast to a segment reference throws if the current child is some other type.
				return structure.ne(index).S();
			} else return "";
		}
		/// <summary>
		/// Gets the tag of the current loop. If the current element is not a loop, empty string is returned. 
		/// </summary>
		/// <returns>The tag. e.g. 'HL', or an empty string if current element is not a loop</returns>
		public string a() {
			if(index>=0 && index<structure.Y()) {
				// The cast to a loop reference throws if the current child is some other type.
				return structure.nn(index).S();
			} else return "";
		}
		/// <summary>
		/// Tests whether the current element has sub-elements in its structure set.
		/// </summary>
		/// <returns>True if the current element is a loop that may contain sub elements, false otherwise</returns>
		public bool M() {
			if(index>=0 && index<structure.Y()) {
				return structure.nU(index);
			} else return false;
		}
		/// <summary>
		/// Tests whether the current element is primitive element with no sub-structure.
		/// </summary>
		/// <returns>True if the current element is primitive element without any sub-elements or other structure, false otherwise</returns>
		public bool w() {
			if(index>=0 && index<structure.Y()) {
				return structure.nA(index);
			} else return false;
		}
		/// <summary>
		/// Gets a referemce to the element reference object for the current element being enumerated.
		/// </summary>
		/// <returns>The element reference object, or null if there is no current element</returns>
		public JxN C() {
			if(index>=0 && index<structure.Y()) {
				return structure.z(index);
			} else return null;
		}
		/// <summary>
		/// Advance the count of occurence of the 'current' member of this structure object.
		/// </summary>
		public void i() {
			count++;
		}
		/// <summary>
		/// Gets number of occurences of the 'current' member of this structure object.
		/// </summary>
		/// <returns>The count of occurence that the current member structure has been found so far</returns>
		public int z() {
			return count;
		}
		/// <summary>
		/// Report an error if occruence count of the member is either too low or too high.
		/// </summary>
		/// <param name="listener">The listener object to which the error is to be reported to</param>
		/// <param name="setIndex">The index of the the transaction set that is being parsed</param>
		/// <param name="segmentName">The ID of member that is being tested</param>
		/// <param name="segmentOffset">The offset in the a segement that the loop this structure belongs to, if any, or -1</param>
		/// <param name="loopOffset">The offset in a loop that the structure object we are enumerating belongs to, or -1</param>
		public void S(Jgv listener,int setIndex, string segmentName,int segmentOffset,int loopOffset) {
			if(index>=0 && index<structure.Y()) {
				structure.Y(index).Y(listener,count,setIndex,segmentName,segmentOffset,loopOffset);
			}
		}
		/// <summary>
		/// Report and error if the current element is a mandatory element and it's count is zero.
		/// </summary>
		/// <param name="listener">The listener object to which the error is to be reported to</param>
		/// <param name="setIndex">The offset of the segment within the transaction set that is being parsed</param>
		/// <param name="segment">The segment that is being tested</param>
		public void j(Jgv listener,int setIndex,JBe segment) {
			if(index>=0 && index<structure.Y()) {
				Jth member=structure.Y(index);
				// Reports only when the member is required and has not occurred at all; the
				// segment, when given, supplies the name and offsets for the report.
				if(!member.t() && !(count>0)) {
					member.Z(listener,setIndex,segment!=null ? segment.w() : null,segment!=null ? segment.q(0) : -1,segment!=null ? segment.o(0) : -1);
				}
			}
		}
		/// <summary>
		/// Gets enumerator for the subset of the loop elements that the current element is a member of, and for whom it is 
		/// a common parent.
		/// </summary>
		/// <returns>The iterator</returns>
		public JtC fk() {
			if(index>=0 && index<structure.Y()) {
				// The child enumerator starts at index 0 and keeps this one as its parent, so
				// walking back up returns here.
				return new JtC(this,structure.Y(index),0);
			} else return null;
		}
		/// <summary>
		/// Gets the iterator for the parent structure.
		/// </summary>
		/// <returns>The iterator</returns>
		public JtC ff() { 
			return parent;
		}
		/// <summary>
		/// Skips to the next element following the 'current' element being enumerated in the set associated with this 
		/// enumerator object.
		/// </summary>
		/// <returns>True if there is another element, false if there are no more elements.</returns>
		public bool fJ() {
			// An element that already occurred once cannot move to a following sibling through
			// this path.
			if(count>0 && structure.n()==3)return false;
			count=0;
			if(index<0 || !(index<structure.Y())) return false;
			Jth member=structure.Y(index);
			int group=member.C();
			int next=index+1;

			while(next<structure.Y()) {	
			
				member=structure.Y(next);
				
				if(member.V()) {
					//Skip informative-only members
				} else {
					// Without a group the next non-informative member is always the next one; with
					// a group, members of the same or lower group are skipped, so the enumerator
					// leaves the mutually exclusive group as a whole.
					if(group==-1) {
						index=next;
						return true;
					}
					if(member.C()>group || member.C()==-1) {
						index=next;
						return true;
					}
				}
				next++;
			}
			// No later member qualifies; the index is left unchanged and the count has already
			// been cleared.
			return false;
		}
		/// <summary>
		/// Skips to the first element that directly or indirectly matches the given element definition, and updates the 
		/// 'current' property to refer to the matching element.
		/// </summary>
		/// <param name="segment">The element definition to match</param>
		/// <returns>True if a match was found, false otherwise.</returns>
		public bool X(JBe segment) {

			if(index<0 || !(index<structure.Y())) return false;
			
			// An element structure can match only once.
			if(count>0 && structure.n()==3)return false;
			
			if(!E(segment.E()))return false;
			// Refuses a match once the current member has reached its maximum, but only for a
			// leading loop member or an element; a maximum of zero or less means no limit.
			if((structure.n()==2 && index==0 || w()) && E()>0 && !(z()<E())) {
				return false;
			}
			
			int group=B();
			
			if(group!=-1) {
				// Within a group, prefers a member that matches the segment without errors, moving
				// the index to it.
				int found=FindMatch(this,group,segment);
				if(found>=0) {
					index=found;
					return true;
				}

				// If an enclosing structure has an error-free match in the same group, the segment
				// belongs there and this level declines it.
				for(JtC outer=this.parent;outer!=null;outer=outer.parent) {
					
					if(FindMatch(outer,group,segment)>=0)
						return false;
				}

				// With no clean match anywhere, falls back to the plain ID match of the current
				// member.
				return E(segment.E());	
			}
			else {
				return true;
			}
		}
		/// <summary>
		/// Searches the group of the current member of the given enumerator for a member that matches the given pattern without errors.
		/// </summary>
		/// <param name="enumerator">The enumerator to search in</param>
		/// <param name="groupId">The group ID of the member being matched</param>
		/// <param name="pattern">The pattern to match</param>
		/// <returns>The index of the matching member, or -1 if no member matches</returns>
		private static int FindMatch(JtC enumerator,int groupId,JBe pattern) {
			if(enumerator.index<0 || !(enumerator.index<enumerator.structure.Y())) return -1;			
			if(!enumerator.E( pattern.E()))return -1;
			// The current member is tried first; later and then earlier siblings in the same group
			// are searched only if it produces errors.
			if(enumerator.CountErrors( enumerator.index, pattern)==0) return enumerator.index;
			
			int group=enumerator.B();
			int next=enumerator.index+1;
			Jth candidate;
			while(next<enumerator.structure.Y()) {
				
				candidate=enumerator.structure.Y(next);
				
				if(candidate.V()) {
					//Skip informative-only members
				} else if(candidate.C()==group) {
					
					if(candidate.es().Equals(pattern.E() ) && enumerator.CountErrors(next, pattern)==0) {
						return next;
					}
				} else {
					// The search stops at the first member outside the group, since group members
					// are taken as adjacent.
					break;
				} 
				next++;
			}
	
			int previous=enumerator.index-1;

			while(previous>=0) {				
				Jth member=enumerator.structure.Y(previous);
				
				if(member.V()) {
					//Skip informative-only members
				} else if(member.C()==group) {
					
					if(member.es().Equals(pattern.E() ) && enumerator.CountErrors(previous, pattern)==0) {
						return previous;
					}
				} else {
					break;
				} 
				previous--;
			}
			
			return -1;
		}		
		/// <summary>
		/// Returns the number of errors reported when matching the given pattern against the given member structure. 
		/// </summary>
		/// <param name="position">The index of the child structure to test</param>
		/// <param name="pattern">The pattern definition</param>
		/// <returns>The error count, or 10000 if the member has no element reference to test</returns>
		private int CountErrors(int position,JBe pattern) {
			Jth member=this.structure.Y(position);
			JtS counter=new JtS();
			JxN reference=null;
			// For type 2 the member is cast to a segment reference and its first child is tested;
			// type 1 is taken as the element reference itself.
			if(member.n()==2) { 				
				Jti segment=(Jti)member;	
				reference=segment.z(0);	
			} else if(member.n()==1) {
				reference=(JxN)member;	
			}

			if(reference!=null) {
				pattern.M(reference, counter);
				return counter.B();
			} else
				return 10000;
		}
	}
}
