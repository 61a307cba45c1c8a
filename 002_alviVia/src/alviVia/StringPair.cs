/*
 * Holds two mutable strings behind getters and setters; both start empty, so a caller reads null
 * only after storing one.
 */
using Microsoft.Win32;

namespace alviVia {
internal sealed class StringPair : Jqr {
  private string first = "";
  private string second = "";

  public StringPair() {}

  /// <summary>
  /// Stores both arguments as given, without null checks.
  /// </summary>
  public StringPair(string firstValue, string secondValue) {
    first = firstValue;
    second = secondValue;
  }

  public string GetFirst() {
    return first;
  }

  public string GetSecond() {
    return second;
  }

  public void SetFirst(string value) {
    first = value;
  }

  public void SetSecond(string value) {
    second = value;
  }
}
}
