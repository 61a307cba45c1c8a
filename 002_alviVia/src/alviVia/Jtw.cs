namespace alviVia {
/// <summary>
/// Contains information about segments or segment groups in a schema.
/// </summary>
internal sealed class Jtw : Jqr{
    /// <summary>
    /// The name defaults to an empty string rather than null, so eh() never returns null unless Y
    /// is given null.
    /// </summary>
    private string name = "";
 /// <summary>
 /// Gets the name of a segment or segment group.
 /// </summary>
 /// <returns>A string value containing the name of a segment or segment group.</returns>
 public string eh() {
  return name;
 }
 /// <summary>
 /// Sets the name of a segment or a segment group.
 /// </summary>
 /// <param name="value">A string value specifying the name of a segment or a segment group.</param>
 public void Y(string value) {
  name = value;
 }
    /// <summary>
    /// Join columns and join values are kept as parallel lists: the column at index i pairs with
    /// the value at index i.
    /// </summary>
    private Joi joinColumns = new Joi();
 /// <summary>
 /// Adds a join value to this relationship.
 /// </summary>
 /// <param name="value">A string value containing the join value to add.</param>
 public void R(string value) {
  joinValues.Add(value);
 }
    private Joi joinValues = new Joi();
 /// <summary>
 /// Adds join column to this relationship.
 /// </summary>
 /// <param name="value">A string value containing the join column to add.</param>
 public void X(string value) {
  this.joinColumns.Add(value);
 }
 /// <summary>
 /// Returns the count of columns.
 /// </summary>
 /// <returns>The count of columns.</returns>
 public int eZ() {
  return this.joinColumns.Count;
 }
 /// <summary>
 /// Getter method for join columns.
 /// </summary>
 /// <returns>The list of join columns.</returns>
 public Joi ls() {
  return this.joinColumns;
 }
    /// <summary>
    /// This map is built on the first call to lc() and cached. Columns or values added later
    /// through X or R never reach it.
    /// </summary>
    private System.Collections.Hashtable joinMap = null;
 /// <summary>
 /// Builds and retrieves a hash table mapping join columns to join values.
 /// </summary>
 /// <returns>A hash table that maps join columns to join values.</returns>
 public System.Collections.Hashtable lc() {
  // Returns the cached map, so every caller after the first shares the same Hashtable instance.
  if (joinMap != null) return joinMap;
        System.Collections.Hashtable joinTable = new System.Collections.Hashtable();
        int count = this.eZ();
  // Each column is read together with the value at the same index, so there must be at least as
  // many values as columns.
  for (int i = 0; i < count; i++) {
            Jq.l(joinTable, this.joinColumns[i], joinValues[i]);
        }
        joinMap = joinTable;
  return joinMap;
 }
}

}
