/*
 * Holds one cross-reference entry whose Type decides how Offset and Generation are read: 0 means
 * free, 2 compressed, any other value normal. ToString prints that reading as a JSON-style object.
 */
namespace alviVia
{
  internal sealed class XrefEntry
  {
    public int ObjectNumber = 0;
    public long Offset = 0L;
    /// <summary>
    /// For compressed entries, Offset holds the object stream number and Generation the index
    /// within it.
    /// </summary>
    public int Generation = 65535;
    public int Type = 1;

    public XrefEntry(int objectNumber, long docOrStrmOffs, int generation, int type)
    {
      this.ObjectNumber = objectNumber;
      this.Offset = docOrStrmOffs;
      this.Generation = generation;
      this.Type = type;
    }

    public bool IsFree() => this.Type == 0;

    public bool IsCompressed() => this.Type == 2;

    public override string ToString()
    {
      JaP jaPe = new JaP();
      jaPe.mQ("{\"objectNumber\": ").mQ(this.ObjectNumber);
      if (this.IsFree())
      {
        // Free entries label Offset as the next link; for example, Type 2, Offset 12, Generation 3
        // prints objectStream 12 and index 3.
        jaPe.mQ(", \"xType\": ").mQ("\"FREE\"");
        jaPe.mQ(", \"next\": ").mQ(this.Offset);
        jaPe.mQ(", \"generation\": ").mQ(this.Generation);
      }
      else if (this.IsCompressed())
      {
        jaPe.mQ(", \"xType\": ").mQ("\"COMPRESSED\"");
        jaPe.mQ(", \"objectStream\": ").mQ(this.Offset);
        jaPe.mQ(", \"index\": ").mQ(this.Generation);
      }
      else
      {
        jaPe.mQ(", \"xType\": ").mQ("\"NORMAL\"");
        jaPe.mQ(", \"offset\": ").mQ(this.Offset);
        jaPe.mQ(", \"generation\": ").mQ(this.Generation);
      }
      jaPe.mQ("}");
      return jaPe.V();
    }
  }
}
