/*
 * Every constructor forwards to Jex with "edi.dat" as the fixed last argument.
 */
namespace alviVia {
internal sealed class EdiDefinitionFile : Jex {

  /// <summary>
  /// Defaults to an empty source string and the "X12" standard.
  /// </summary>
  public EdiDefinitionFile() : base("", "X12", "edi.dat") {}

  public EdiDefinitionFile(byte[] source, string standard) : base(source, standard, "edi.dat") {}

  public EdiDefinitionFile(string source, string standard) : base(source, standard, "edi.dat") {}

}
}
