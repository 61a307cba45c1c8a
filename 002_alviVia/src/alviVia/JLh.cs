using System;
using System.Threading.Tasks;

namespace alviVia {
internal sealed class JLh : AsyncXmlFilterProcessor {

private bool k = false; // encrypted data element
private bool P = false; // encrypted key element

private Joe I = new Joe();
private Joe f = new Joe();

private JoP d = new JoP();
private JoP w = new JoP();

public JLh() : base(null, new object()) {}


// Methods

public async Task S(Joe enc, Joe enck) {
	B("Finding all <EncryptedData> and <EncryptedKey> elements.");

	// Buffers, flags and lists are cleared first so a previous parse cannot leak a partial element
	// into this one.
	d.H();
	w.H();

	I.w();
	f.w();

	k = false;
	P = false;

	enc.w();
	enck.w();

	//Events.
	this.fh(0, 0);
	await this.C();
	this.fh(100, 0);

	B(this.fO("Found {0} <EncryptedData> elements.", I.t()));
	for (int i = 0; i < I.t(); i++) {
		enc.mI(I.mQ(i));
		B(this.fO("Encrypted Data {0}:", i));
		B(I.mQ(i));
	}

	B(this.fO("Found {0} <EncryptedKey> elements.", f.t()));
	for (int i = 0; i < f.t(); i++) {
		enck.mI(f.mQ(i));
		B(this.fO("Encrypted Key {0}:", i));
		B(f.mQ(i));
	}

	B("Finished finding all <EncryptedData> and <EncryptedKey> elements.");
}


protected internal override void cs(int type, string uri, string localName, string name, string qName) {
	// Called when element parser begins a new element.
	fr(JqY.Up(uri).Length, 0);

	Jxr temp;
	string tempU;
	bool tempBool;

	if (type == 2) { // element end, update lists
		if (S(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#")) {
			k = false;
			d.j(uri);
			I.mI(d.F());
			d.H();
			return;
		} else if (S(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#")) {
			P = false;
			w.j(uri);
			f.mI(w.F());
			w.H();
			// An EncryptedKey nested in EncryptedData is also written to the data buffer, so the
			// stored EncryptedData keeps the key markup.
			if (k)
				d.j(uri);
			return;
		}
	}

	if (type == 1) { // element begin
		bool cdenc = S(name, "EncryptedData", "http://www.w3.org/2001/04/xmlenc#");
		bool cdenck = S(name, "EncryptedKey", "http://www.w3.org/2001/04/xmlenc#");
		if (cdenc) {
			k = true;
			d.j(uri);
		};
		if (cdenck) {
			P = true;
			w.j(uri);
			if (k) {
				d.j(uri);
			};
		};
		if (cdenc || cdenck)
			return;
	};

	temp = S();
	tempU = ((temp != null) ? temp.S() : "");
	// Inside EncryptedData but outside any EncryptedKey, type-0 events under CipherValue are left
	// out of the data buffer.
	tempBool = ((k) && (!P) && (type == 0) && (S(tempU, "CipherValue", "http://www.w3.org/2001/04/xmlenc#")));
	if (k && !tempBool) d.j(uri);
	if (P) w.j(uri);
}

}
}
