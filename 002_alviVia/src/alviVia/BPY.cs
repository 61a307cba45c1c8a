/*
 * Abstract ewY base whose subclasses must implement Qc(name, value, values).
 */
namespace alviVia {
internal abstract class BPY: ewY {
public abstract void Qc(string name, string value, string[] values);
public BPY(object owner): base(owner){
}
}
}
