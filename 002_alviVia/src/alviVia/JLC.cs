namespace alviVia {
/// <summary>
/// Holds the algorithm name in M; the checks below test that name.
/// </summary>
internal class JLC : JLB {

protected internal JoP M = new JoP();

public JLC(object a, object b) : base(a, b) {}

// AES in any mode, including GCM.
protected internal bool Y() {
	// The GCM names are matched separately through H() so that they also count as AES.
	return JLB.g(this.M.F(), "AES128") || JLB.g(this.M.F(), "AES192") || JLB.g(this.M.F(), "AES256") || this.H();
}

// AES in GCM mode.
protected internal bool H() {
	return JLB.g(this.M.F(), "AES128GCM") || JLB.g(this.M.F(), "AES192GCM") || JLB.g(this.M.F(), "AES256GCM");
}

}
}
