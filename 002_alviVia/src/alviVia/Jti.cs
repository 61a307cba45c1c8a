/*
 * Loop node in a JxS schema: it takes its name from its first child and writes itself out as a
 * loop object with its occurrence bounds.
 */
namespace alviVia {
/// <summary>
/// Contains loop information in a schema.
/// </summary>
internal sealed class Jti : Jth {
    public Jti() {
        n(2);
    }

    public override string es() {
        // nU(0) chooses between ne(0) and Y(0) as the source of the name, and an empty loop yields
        // an empty string.
        if (Y() > 0 && nU(0)) {
            return ne(0).es();
        }
        else if (Y() > 0) {
            return Y(0).es();
        }
        return "";
    }
    public override string ToString() {
        return "{ " + es() + "[" + this.g().ToString() + "," + this.M().ToString() + "] }";
    }
    public override oJ ec() {
        Joi attrs = new Joi();
        attrs.Add(JPi.X("name", S()));
        attrs.Add(JPi.P("minOccurs", this.g()));
        attrs.Add(JPi.P("maxOccurs", this.M()));
        oJ lp = JPi.n("loop", attrs, "");
        nS(lp);
        return lp;
    }
}

}
