namespace alviVia {
  class Bdv : Bda {
    public override int JQ() {
      return childrenCnt;
    }

    public override Bda JK() {
      return firstChild;
    }

    public override Bda JI() {
      return lastChild;
    }

    public override int Jl() {
      return 0;
    }

    public override void xm(Bda child) {
      child.E(this);
      insertAfter(lastChild, child);
    }

    public override void Ie(Bda child, int pos) {
      child.E(this);
      if (pos == 1) {
        firstChild = lastChild = child;
        childrenCnt = 1;
      }
      else {
        xm(child);
      }
    }

    /// <summary>
    /// Create a node, used by add - maintains references
    /// </summary>
    private void insertAfter(Bda preceding, Bda newNode) {
      childrenCnt++;

      if (firstChild == null || lastChild == null || preceding == null) {
        addFirst(newNode);
      }
      else {

        Bda next = preceding.w();
        preceding.P(newNode);
        newNode.P(next);

        if (next == null) {// was the last item
          lastChild = newNode;
        }
      }
    }

    /// <summary>
    /// Adds the node as the first child
    /// </summary>
    private void addFirst(Bda node) {

      Bda first = this.firstChild;
      if (first == null) {
        this.firstChild = lastChild = node;
        node.j(null);
        node.P(null);
      }
      else {
        node.P(first);
        node.j(null);
        first.j(node);
        firstChild = node;
      }
    }

    /// <summary>
    /// Reference to the FIRST child, for fast resolution.
    /// This is analogous to the DOM tree.
    /// </summary>
    private Bda firstChild = null;

    /// <summary>
    /// Reference to the last child, for fast resolution.
    /// </summary>
    private Bda lastChild = null;

    /// <summary>
    /// Number of children.
    /// </summary>
    private int childrenCnt = 0;
  }
}
