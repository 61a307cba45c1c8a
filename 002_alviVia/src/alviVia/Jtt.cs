namespace alviVia {
/// <summary>
/// Contains information about a segment or a segment group in a schema.
/// </summary>
internal sealed class Jtt : Jqr {
    /// <summary>
    /// A new node defaults to minOccurs 1 and maxOccurs 1, which means exactly one occurrence, and
    /// is not derived.
    /// </summary>
    private int maxOccurs;
    /// <summary>
    /// Constructs a Jtt object.
    /// </summary>
    public Jtt() {
        this.maxOccurs = 1;
        minOccurs = 1;
        derived = false;
    }

    private string name = "";

    /// <summary>
    /// Gets the name of a segment or segment group.
    /// </summary>
    /// <returns>A string value containing the name of a segment or segment group.</returns>
    public string S() {
        return name;
    }
    /// <summary>
    /// Sets the name of a segment or segment group.
    /// </summary>
    /// <param name="value">A string value specifying a segment or segment group.</param>
    public void k(string value) {
        name = value;
    }
    /// <summary>
    /// Gets the maximum occurrences in a segment group.
    /// </summary>
    /// <returns>An integer value containing the maximum occurrences.</returns>
    public int D() {
        return this.maxOccurs;
    }
    /// <summary>
    /// Sets the maximum occurrences in a segment group.
    /// </summary>
    /// <param name="value">An integer value containing the maximum occurrences.</param>
    public void g(int value) {
        this.maxOccurs = value;
    }
    private int minOccurs;
    /// <summary>
    /// Gets the minimum occurrences in a segment group.
    /// </summary>
    /// <returns>An integer value containing the minimum occurrences.</returns>
    public int o() {
        return minOccurs;
    }
    /// <summary>
    /// Sets the minimum occurrences in a segment group.
    /// </summary>
    /// <param name="value">An integer value containing the minimum occurrences.</param>
    public void R(int value) {
        minOccurs = value;
    }
    private bool derived;
    /// <summary>
    /// Gets whether the segments in a segment group expanded from a derived segment.
    /// </summary>
    /// <returns>False if the segments in a segment group expanded from a derived segment.</returns>
    public bool w() {
        return derived;
    }
    /// <summary>
    /// Sets whether the segments in a segment group expanded from a derived segment.
    /// </summary>
    /// <param name="value">False if the segments in a segment group expanded from a derived segment.</param>
    public void q(bool value) {
        derived = value;
    }
    private Joi children = new Joi();
    /// <summary>
    /// Returns a list containing the segment group and segment information.
    /// </summary>
    /// <returns>A list of segments in a segment group and segment information.</returns>
    public Joi j() {
        return children;
    }
    /// <summary>
    /// Each segment or segment group contains a collection of segments and segment groups.
    /// </summary>
    /// <param name="value">A Jtt object containing a segment or segment group.</param>
    public void C(Jtt value) {
        // Adding the first child turns this node from a segment into a group, because E() checks
        // the child count.
        children.Add(value);
    }
    /// <summary>
    /// Gets whether the content is a porition of schema
    /// </summary>
    /// <returns>True if the content is a porition of schema</returns>
    public bool E() {
        // Group versus segment depends only on whether children exist. A group with no children is
        // treated as a segment.
        return children.Count > 0;
    }
    private Joi relationships = new Joi();
    /// <summary>
    /// Stores relationships in a segment or segment groups.
    /// </summary>
    /// <param name="value">A list of relationships.</param>
    public void o(Joi value) {
        // Replaces the list and stores the reference as it is. Passing null makes L() throw when
        // called.
        relationships = value;
    }
    /// <summary>
    /// Gets the relationships in a segment or segment all.
    /// </summary>
    /// <returns>The list of relationships.</returns>
    public Joi a() {
        return relationships;
    }
    /// <summary>
    /// Gets the count of relationships in a segment or segment group.
    /// </summary>
    /// <returns>An integer longth.</returns>
    public int L() {
        // The converter tests this count against zero to decide whether the node's own
        // relationships override the segment definition's.
        return relationships.Count;
    }
}

}
