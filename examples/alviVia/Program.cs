// Example of 002: a user creates a format component (the X12 validator) and calls it. No runtime
// licence key exists for this build, so the component refuses every licensed call.
using System;
using nsoftware.IPWorksEDI;

static class Program {
	static int Main() {
		int refusals = 0;
		// Created as a designer would: the licence provider returns a licence object without a key.
		using (X12validator validator = new X12validator()) {
			validator.InputData = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *210101*1200*U*00401*000000001*0*T*>~";
			Console.WriteLine("LicenseInfo: " + validator.Config("LicenseInfo"));
			try {
				validator.Validate();
				Console.WriteLine("Validate ran without a licence key");
			} catch (IPWorksEDIException e) {
				Console.WriteLine("Validate refused: " + e.Message);
				refusals++;
			}
		}
		// Created with a runtime licence key: no key is valid, so the constructor refuses.
		try {
			new X12validator("not-a-key").Dispose();
			Console.WriteLine("a made-up key was accepted");
		} catch (IPWorksEDIException e) {
			Console.WriteLine("Key refused: " + e.Message);
			refusals++;
		}
		return refusals == 2 ? 0 : 1;
	}
}
