namespace alviVia {
using System;

/// <summary>
/// Contains information about segments in a schema.
/// </summary>
internal sealed class Jtg : Jqr {
    /// <summary>
    /// Both fields start as empty strings, so the getters never return null after the parameterless
    /// constructor.
    /// </summary>
    private string name = "";
    private string description = "";

    public Jtg() {
    }

    /// <summary>
    /// Constructs Jtg.
    /// </summary>
    /// <param name="value">A string value specifying the name of a segment.</param>
    public Jtg(string value) {
        name = value;
    }

    /// <summary>
    /// Gets the name of a segment.
    /// </summary>
    /// <returns>A string value containing the name of a segment.</returns>
    public string S() {
        return name;
    }

    /// <summary>
    /// Gets the description of a segment.
    /// </summary>
    /// <returns>A string value containing the description of a segment.</returns>
    public string C() {
        return this.description;
    }
    /// <summary>
    /// Sets the description of a segment.
    /// </summary>
    /// <param name="value">The description of a segment.</param>
    public void g(string value) {
        this.description = value;
    }

    /// <summary>
    /// Element definitions are kept in insertion order, and L(index) follows that order.
    /// </summary>
    private Joi elements = new Joi();

    /// <summary>
    /// Returns the count of segment elements.
    /// </summary>
    /// <returns>The count of segment elements.</returns>
    public int Y() {
        return this.elements.Count;
    }
    /// <summary>
    /// Gets the segment element from the specified index.
    /// </summary>
    /// <param name="index">Index to lookup the segment element in.</param>
    /// <returns>A SchemaElement object.</returns>
    public SchemaElement L(int index) {
        // The index must be between 0 and Y() - 1.
        return (SchemaElement)this.elements[index];
    }
    /// <summary>
    /// Adds segment element.
    /// </summary>
    /// <param name="value">A SchemaElement object containing the segment element to add.</param>
    public void H(SchemaElement value) {
        this.elements.Add(value);
    }
    /// <summary>
    /// M replaces the whole list rather than merging. The caller's list is stored as it is, so
    /// later changes to it show up here.
    /// </summary>
    private Joi relationships = new Joi();

    /// <summary>
    /// Sets the relationships in a segment.
    /// </summary>
    /// <param name="value">A list of relationships in a segment.</param>
    public void M(Joi value) {
        // Passing null here makes w() return null. Callers reading the count would then fail.
        relationships = value;
    }

    /// <summary>
    /// Gets the relationships in a segment.
    /// </summary>
    /// <returns>A list of relationships in a segment.</returns>
    public Joi w() {
        return relationships;
    }
}

}
