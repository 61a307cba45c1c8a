/*
 * Filters a stream of XML parse events by element, so that only part of the document is passed on
 * to the output. Each start-element event pushes a BBh node, filled with the element's name and
 * attributes, onto nodeStack. It then runs every BBf filter against that node and may record the
 * matching filter's P() value in activeFilter. IsSuppressed then uses filterMode and activeFilter
 * to decide whether an event is forwarded to be(). End events are forwarded before their node is
 * popped, and the lookup methods search nodeStack from the highest index downward, writing into
 * the shared valueBuffer.
 */
using System;

namespace alviVia {
    internal class XmlFilterProcessor : XmlStreamProcessor {

        /// <summary>
        /// Selects how IsSuppressed treats activeFilter: 0 suppresses events while activeFilter.n()
        /// is 0, 1 suppresses them while it is positive, and 2 suppresses nothing; ds() sets it
        /// back to 0.
        /// </summary>
        private int filterMode = 0;

        /// <summary>
        /// Holds one BBh per open element, added on a start event and removed from the end on the
        /// matching end event, so its count is the current nesting depth.
        /// </summary>
        private Bha nodeStack = new Bha();
        /// <summary>
        /// Holds the BBf filters built by w(string) from a comma-separated list; while it is empty,
        /// IsSuppressed never suppresses anything.
        /// </summary>
        private Bha filters = new Bha();
        /// <summary>
        /// Holds the P() value of the filter whose X() matched an element; ApplyFilters won't
        /// select another match while its n() is positive, and k() is called on it when a matched
        /// node ends.
        /// </summary>
        private edM activeFilter = new edM();

        /// <summary>
        /// Calls ds() so the filter mode and inherited state start from their reset values; an ewr
        /// thrown there is swallowed and the object is still created.
        /// </summary>
        public XmlFilterProcessor(object owner, object context) : base(owner,context) {
            try {
                ds();
            }
            catch(ewr)
            {
            }
        }

        /// <summary>
        /// Replaces the whole filter set: the list is split on commas by o(), which keeps only
        /// tokens with positive n() after u(), and each token becomes one BBf through E(). A list
        /// that yields no tokens leaves filters empty.
        /// </summary>
        public void w(string list) {
            edd items = new edd();
            this.o(list, ",", items);
            this.filters.Clear();
            for(int i = 0; i < items.S(); i++) {
                BBf filter = new BBf();
                filter.E(items.Td(i));
                this.filters.Add(filter);
            }
        }

        /*
         * PUBLIC METHODS
         */
        
        public int F() {
            return this.nodeStack.Count;
        }

        public string g(string name) {
            // valueBuffer is shared by g, E and both P overloads, so each call first calls k() on
            // it and returns its j() value; with an empty stack no node writes to it.
            this.valueBuffer.k();
            if(this.nodeStack.Count > 0) {
                BBh node = this.n();
                node.n(name, this.valueBuffer);
            }
            return this.valueBuffer.j();
        }

        public string E(string name, bool includeCurrent) {
            this.valueBuffer.k();
            // Chooses the first index: the top entry when includeCurrent is set, otherwise the one
            // below it. With 3 open nodes the search covers 2,1,0 or 1,0; with one node and
            // includeCurrent false, start is -1 and the loop does not run.
            int start = includeCurrent ? this.nodeStack.Count - 1 : this.nodeStack.Count - 2;
            for(int i = start; i >= 0; i--) {
                BBh node = (BBh)this.nodeStack[i];
                // The first node whose w(name, valueBuffer) returns true ends the search with that
                // value; otherwise valueBuffer is returned as the failed w calls left it.
                if(node.w(name, this.valueBuffer))
                    return this.valueBuffer.j();
            }
            return this.valueBuffer.j();
        }

        public string P(string name, int index) {
            this.valueBuffer.k();
            // Runs the same search as E, but from a caller-given index downward; the index must be
            // below nodeStack.Count, and a negative index skips the loop.
            for(int i = index; i >= 0; i--) {
                BBh node = (BBh)this.nodeStack[i];
                if(node.w(name, this.valueBuffer))
                    return this.valueBuffer.j();
            }
            return this.valueBuffer.j();
        }

        public void P(edd items) {
            // Calls B(items, true) on every open node except the top one, walking downward; with
            // fewer than two nodes nothing is called.
            for(int i = this.nodeStack.Count - 2; i >= 0; i--) {
                BBh node = (BBh)this.nodeStack[i];
                node.B(items, true);
            }
        }

        public BBh n() {
            // Returns the node that BSw.fx yields for the stack, or null when no element is open.
            if (this.nodeStack.Count == 0) return null; else return (BBh)BSw.fx(this.nodeStack);
        }

        public BBh j(int index) {
            // Only the empty case is guarded; otherwise index is used as given.
            if (this.nodeStack.Count == 0) return null; else return (BBh)this.nodeStack[index];
        }

        /// <summary>
        /// Restores filterMode to 0 after the base reset; nodeStack, filters and activeFilter are
        /// not touched here.
        /// </summary>
        public override void ds() {
            base.ds();
            this.filterMode = 0;
        }

        /*
         * INTERNAL METHODS
         */
        
        private void GetAttributes(edd names, edd values) {
            // Reads the inherited attribute list m; names and values are appended in step, so the
            // same index pairs a name with its value.
            for (int count = this.m.Count,  i = 0; i < count; i++) {
                edM qualifiedName = new edM();
                eiB attribute = (eiB)this.m[i];
                string prefix = attribute.j();
                string localName = attribute.X();
                string value = attribute.u();
                qualifiedName.E(prefix);
                // The colon is added only when the prefix's n() is positive, so prefix "ds" with
                // local name "Id" gives "ds:Id", and a prefix whose n() is 0 gives just "Id".
                if(qualifiedName.n() > 0) qualifiedName.M(":");
                qualifiedName.M(localName);
                names.Tr(qualifiedName.j());
                values.Tr(value);
            }
        }

        private void FillNode(BBh node, string name) {
            edd names = new edd();
            edd values = new edd();
            // Sets the node's name, then stores each attribute: names for which t(name, "xmlns")
            // holds go through a(name, value), and all others through o(name, value).
            node.a(name);
            this.GetAttributes(names, values);
            for(int i = 0; i < names.S(); i++) {
                string attrName = names.Td(i);
                string attrValue = values.Td(i);
                if(this.t(attrName, "xmlns")) {
                    node.a(attrName, attrValue);
                }
                else {
                    node.o(attrName, attrValue);
                }
            }
        }

        private bool ApplyFilters(BBh node) {
            for(int i = 0; i < this.filters.Count; i++) {
                // parent is the entry just below the new node, or null for the first element; with
                // 3 nodes it is nodeStack[1].
                BBh parent = this.nodeStack.Count<2 ? null : (BBh)this.nodeStack[this.nodeStack.Count-2];
                BBf filter = (BBf)this.filters[i];
                // Every filter sees every start element through j(parent, node), even while a
                // match is recorded.
                filter.j(parent,node);
            }

            // While a match is recorded, no new match is chosen, so elements nested inside a
            // matched element can't replace it.
            if(activeFilter.n()>0) return false;

            for(int i = 0; i < this.filters.Count; i++) {
                BBf filter = (BBf)this.filters[i];
                // Filters are tried in list order, and only the first whose X(node) holds is
                // recorded.
                if(filter.X(node))
                {
                    this.activeFilter.E(filter.P());
                    return true;
                }
            }

            return false;
        }

        private bool IsSuppressed () {
            // With no filters nothing is suppressed; a filterMode outside 0 to 2 also falls
            // through to false.
            if (this.filters.Count > 0) {
				switch (this.filterMode)
					{
                    case 2:
                        return false;
                    case 1:
                        return (this.activeFilter.n() > 0);
                    case 0:
                        return this.activeFilter.n() == 0;
					}
            }
            return false;
        }

        protected internal override void HandleNode(int eventType, string markup, string data, string name, string extra) {
            if (eventType == 1) {
                BBh node = new BBh();
                // The node is pushed before FillNode and ApplyFilters, so ApplyFilters finds it at
                // the top with its parent one below.
                this.nodeStack.Add(node);
                BBh current = this.n();
                this.FillNode(current,name);
                if(this.ApplyFilters(current))
                    current.o(true);
                // Suppression is checked after ApplyFilters, so a match recorded for this element
                // already affects whether its own start event is forwarded.
                if(!this.IsSuppressed()) {
                    this.be(eventType,markup,data,name,extra);
                }
            }
            else if(eventType == 2) {
                // The end event is forwarded before activeFilter is reset, so the closing tag gets
                // the same decision as the element's content; the node is popped last.
                if(!this.IsSuppressed()) this.be(eventType,markup,data,name,extra);
                BBh current = this.n();
                if(current.V()) this.activeFilter.k();
                this.nodeStack.RemoveAt(this.nodeStack.Count-1);
            }
            else {
                // Other event codes follow the current suppression state without touching the
                // stack.
                if(!this.IsSuppressed()) this.be(eventType,markup,data,name,extra);
            }
        }
    }
}
