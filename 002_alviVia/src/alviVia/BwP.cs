using System;

namespace alviVia {
	/// <summary>
	///   Keeps the profiles of yourself and of your trading partners in a data directory.
	/// </summary>
	internal sealed class BwP : ewY, eNx {
		private string dataDir = "";
		private string selected = "";
		private bool initDirs = true;
		private System.Collections.Hashtable props = new System.Collections.Hashtable();
		private eix config = null;	// object encapsulating access to the configuration file
		private BLi eventTarget = null;   // event target
		private int partnerCount = 0;

		public BwP(object svc, object d) : base(d) {
			if (svc is BLi)
				eventTarget = (BLi)svc;

			// The configuration object receives this instance and is reset right after by Bh.
			config = new eix(this, d);
			this.Bh();
		}

		/// <summary>
		///   Takes a string and returns it with illegal paths characters changed to
		///   percent-encoded equivalents.
		/// </summary>
		/// <param name="s"> The string to translate. </param>
		public static string n(string s) {
			eLw v = new eLw(null, new object());	 // need a context
			v.w(ewa.BU(s));
			v.M(3);
			v.tG(2);
			string x = ewa.Br(v.Ux());
			// Now make a legal path out of it.
			BSL sb = new BSL();
			// Post-processing of the encoded name: '*' is always escaped, an encoded space is
			// turned back into a space unless it sits in the last three characters, and a final
			// '.' is escaped. For example, "a%20b" becomes "a b", but "a%20" stays "a%20" because
			// the check i < Length - 3 fails at i = 1.
			for (int i = 0; i < x.Length; i++) {
				char cx = x[i];
				// First, if it is a "*", it must be converted no matter what since
				//   our decode will allow it to stay.
				if (cx == '*')
					sb.fx("%2a");
				else if (i < x.Length - 3 && cx == '%' && x[i+1] == '2' && x[i+2] == '0') {
					// an encoded space that is not trailing may stay a space.
					sb.fx(' ');
					// Skips the "20" of the "%20" just consumed.
					i = i + 2;
				}
				// check for trailing period
				else if(i == x.Length - 1 && cx == '.')
					sb.fx("%2E");
				else
					sb.fx(cx);
			}
			return sb.n();
		}

		/// <summary>
		///   Takes the encoded cert string and various parameters and tries to
		///   create the certificate.
		/// </summary>
		/// <param name="storeTypeValue">
		///   [integer] The type of certificate store, or null to guess it.
		/// </param>
		/// <param name="encodedCert">
		///   The certificate or the path of the certificate file.
		/// </param>
		/// <param name="password">    The password used to guard its access. </param>
		/// <param name="subjectName">        The name that can be used to identify
		///  a specific cert within a store. </param>
		private etP CreateCertificate(string storeTypeValue, string encodedCert, string password, string subjectName) {
			if(encodedCert == null)
				return null;
			int storeType = 0;
			// With no store type given, it is guessed from whether encodedCert names an existing
			// file, first as given and then relative to the data directory. A password selects 2
			// or 3, and no password selects 8 or 9, depending on whether the file exists.
			if(storeTypeValue == null) {
				Bhq o = new Bhq(encodedCert);
				if(!o.pp() && !o.hm()) {
					o = new Bhq(dataDir + Bhq.hU().ToString() + encodedCert);
					if (o.pp())
						encodedCert = o.hI();
				}
				if(password != null) {
                    if (o.pp())
						storeType = 2;
					else
						storeType = 3;
				}
				else {
                    if (o.pp())
						storeType = 8;
					else
						storeType = 9;
				}
			}
			else {
				// int.Parse throws on a non-numeric stored value. That exception is not caught
				// here.
				storeType = int.Parse(storeTypeValue);
			}
			// "*" is used when no subject is stored.
			if(subjectName == null) subjectName = "*";
			
            return new etP(storeType, encodedCert, password, subjectName);
		}

		private string DecodeName(string p) {
            BSL sb = new BSL();
			// Reverses the adjustments made in n before decoding: spaces go back to "%20" and
			// "%2a" goes back to '*'. Only the lowercase form "%2a" is matched, which is the form
			// n writes.
			for (int i = 0; i < p.Length; i++) {
				char cx = p[i];
				if (cx == ' ')
					sb.fx("%20");
				else if (i < p.Length - 3 && cx == '%' && p[i+1] == '2' && p[i+2] == 'a') {
					sb.fx('*');
					i = i + 2;
				}
				else
					sb.fx(cx);
			}
            eLw v = new eLw(null, this);
            v.H(ewa.BU(sb.n()));
            v.M(3);
            v.tG(1);
            return ewa.Br(v.Ur());
		}

        private string htmlEncode(string s) {
            if (s == null) {
                return null;
            }
            BSL sb = new BSL(s.Length);
            for (int i = 0; i < s.Length; i++) {
                char ch = s[i];
                if (((ch >= 'a') && (ch <= 'z')) || ((ch >= 'A') && (ch <= 'Z')) || ((ch >= '0') && (ch <= '9'))) {
                    sb.fx(ch);
                }
                else if (ch > 127) {
                    int code = ch;
                    if (char.IsHighSurrogate(ch) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1])) {
                        code = char.ConvertToUtf32(ch, s[i + 1]);
                        i++;
                    }
                    sb.fx("&#" + code.ToString() + ";");
                }
                else if ((ch == '\t') || (ch == '\n') || (ch == '\r')) {
                    sb.fx(ch);
                }
                else {
                    switch (ch) {
                        case '<': sb.fx("&lt;"); break;
                        case '>': sb.fx("&gt;"); break;
                        case '\'': sb.fx("&apos;"); break;
                        case '\"': sb.fx("&quot;"); break;
                        case '&': sb.fx("&amp;"); break;
                        default:
                            sb.fx(ch);
                            break;
                    }
                }
            }
            return sb.n();
        }

		/// <summary>
		/// Internal method, will recursively delete a directory of files.
		/// </summary>
		private bool DeleteRecursive(Bhq f) {
			// Children are deleted before the directory itself, because the directory must be
			// empty before it can be removed. The first child that fails, whether by returning
			// false or by throwing, stops the walk and leaves the rest in place.
			if (f.hl()) {
				string[] p = f.hO();
				for (int i = 0; i < p.Length; i++) {
					bool wasDeleted = false;
					try {
						wasDeleted = DeleteRecursive(new Bhq(f.hI(), p[i]));
					}
					catch(System.Exception) {}
					if(!wasDeleted)
						return false;
				}
			}
			return f.ph();
		}

		// returns false for null.
		private bool booleanValue(string possibleString) {
			if (possibleString != null && ewa.UT(possibleString, "true"))
				return true;
			else
				return false;
		}

		// returns "false" for false.
		private string booleanValue(bool myBool) {
			if (myBool)
				return "true";
			else
				return "false";
		}


		/// <summary>
		///   Loads a profile from an aggregate.
		/// </summary>
		/// <param name="profType">
		///   The root element of the profile, or null to take it from the aggregate.
		/// </param>
		/// <param name="aggregate">
		///   The string profile aggregate containing fields/values of the profile.
		/// </param>
		private void LoadAggregate(string profType, string aggregate, bool makeChanges) {
			// The configuration object is reset before each load, so nothing from an earlier
			// aggregate remains in it.
			config.ds();
			config.Gl(true);

			int attribCount = 0;

			// load new aggregate
			if (makeChanges)
				config.Gi(aggregate);
			else
				config.vd(aggregate);

			// the parameter profType overrides the type we get from the aggregate.
			if (profType == null) {
				// With no root given, the first element decides the profile type. A PartnerInfo
				// root also selects the partner named by its Organization element, and any other
				// root is rejected with error 607.
				config.Gz("/[1]");
				string tagName = config.hG();
				if (tagName.Equals("MyInfo")) {
					profType = "MyInfo";
					selected = "self";
				}
				else if (tagName.Equals("PartnerInfo")) {
					profType = "PartnerInfo";
					// need to get the organization to set the 'selected' currently being edited.
					config.Gz("/PartnerInfo/Organization");
					selected = config.hd();
				}
				else {
					string sErr = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new ewr(607, sErr);
				}
			}
			// go to the selected profile
			config.Gz("/"+profType);
			Bha attribs = config.cz();
			attribCount = attribs.Count;
			for (int i = 0; i < attribCount; i++) {
				eig eh = (eig) attribs[i];
				string name = eh.S();
				string value = eh.fr();
				// the data directory is a special case field
				if (name.Equals("DataDir"))
					z(value);
				else {
					ewz.Y(props, name, value);
				} 
			}
		}			

		/// <summary>
		///   Loads the "me" profile.
		/// </summary>
		private void LoadMeProfile() {
			try {
				Bhq f = new Bhq(dataDir + Bhq.hQ() + "me.cfg");
				if(f.pp()) {
					LoadAggregate("MyInfo", f.hI(), true);
				}
			}
			catch(System.Exception e) {
				string sErr = "Cannot load self profile: " + ewr.n(e);
				throw new ewr(604, sErr);
			}
		}

		// Writes the current profile properties as an aggregate with the given root element.
		private BSL WriteInfo(string rootName, bool includeDataDir) {
			BSL aBuffer = new BSL();
			aBuffer.fx("<"+htmlEncode(rootName)+">\n");
			System.Collections.IEnumerator dw = ewz.j(props);
			while (dw.MoveNext()) {
				string key = (string) dw.Current;
				string value = (string) ewz.g(props, key);
				// Properties with an empty value are left out of the output, so setting a value to
				// "" removes it from the saved file. Keys are written without encoding.
				if (value != null && !value.Equals(""))
					aBuffer.fx("<"+key+">" + htmlEncode(value) + "</"+key+">\n");
			}
			// the data directory is a special case value
			if (includeDataDir) {
			    // DataDir is written as an empty element when the directory cannot be resolved or
			    // does not exist.
			    string dDir = "";
			    try {
				    Bhq d = new Bhq(dataDir);
				    if (d.hl()) {
					    dDir = d.hI();
				    }
			    }
				catch (System.Exception) {}
				aBuffer.fx("<DataDir>" + dDir + "</DataDir>\n");
			}
			aBuffer.fx("</"+htmlEncode(rootName)+">\n");
			return aBuffer;
		}

		/// <summary>
		///   Saves the 'me' profile to disk.
		/// </summary>
		private void SaveMe() {
			// now spit out a file with all the attributes as they currently are.
			BSL buffer = WriteInfo("MyInfo", false);
			byte[] fileBuffer = ewa.BU(buffer.n());
			string myMeConfig = dataDir + Bhq.hQ() + "me.cfg";
			BSC f = null;
			try {
				f = new BSC (myMeConfig, false);
				f.WQ(fileBuffer, 0, fileBuffer.Length);
			}
			catch (System.Exception e) {
				string sErr = "Cannot save self profile: " + ewr.n(e);
				throw new ewr(603, sErr);
			}
			finally {
                try {
				    if (f != null)
					    f.vQ();
                }
                catch (System.IO.IOException){}
			}
		}
		
		/// <summary>
		///   Loads the profile identified by aPartner and makes it the one being edited.
		/// </summary>
		/// <param name="aPartner">
		///   The name of the profile on disk you wish to get profile information
		///   from, update information in, save changes to, etc.  aPartner = 'self' is
		///   your own profile.
		/// </param>
        /// <param name="raiseEvent">
        ///   Whether the partner directory event is fired when a partner profile is loaded.
        /// </param>
		private void GetProfile(string aPartner, bool raiseEvent) {
			if(dataDir == null || dataDir.Length == 0)
				// need data dir to look at profile info.
                throw new ewr(602, "This operation requires data directory " +
						"to be set.");
			if(aPartner == null || aPartner.Equals(""))
				throw new ewr(606, "Partner name not specified.");

			// make a new property state, this removes all values from any other partner.
			props = new System.Collections.Hashtable();
			selected = aPartner;
			if (ewa.UT(aPartner, "self"))
				LoadMeProfile();
			else
				// otherwise, must be a partner.
				LoadPartnerProfile(aPartner, raiseEvent);
		}

		/// <summary>
		///   Clears the properties and saves the "me" profile to disk.
		/// </summary>
		private void PutMeProfile() {
			// Saving after the clear leaves me.cfg holding an empty MyInfo element.
			props = new System.Collections.Hashtable();
			SaveMe();
		}

		/// <summary>
		///   The program will load the partners profile into the provider.  You
		///   make request for profile information about a partner with this method.
		/// </summary>
		private void LoadPartnerProfile(string aPartner, bool raiseEvent) {
			try {
                string[] f = new string[1];
                f[0] = dataDir + Bhq.hQ() + n(aPartner);
                // The event receives the path in a one-element array.
                if (raiseEvent && eventTarget != null)
                    eventTarget.FirePartnerDirectory(aPartner, f);
				Bhq p = new Bhq(f[0] + Bhq.hQ() + "partner.cfg"); 
				// A missing partner.cfg is reported as no such partner, even if the partner
				// directory exists.
				if(p.pp()) {
					LoadAggregate("PartnerInfo", p.hI(), true);
				}
				else {
					// no such partner.
                    string sErr = "No such partner. [" + aPartner + "] " +
						"Directory expected [" + n(aPartner) + "]";
					throw new ewr(606, sErr);
				}
			}
			catch(System.Exception e) {
				string sErr = "Cannot load partner profile. " + ewr.n(e);
				throw new ewr(606, sErr);
			}
		}

		/// <summary>
		///   Save changes made to the profile currently open and being edited to
		///   disk.
		/// </summary>
		/// <param name="aPartner">
		///   The partner to save profile information on the partner to disk about.
		/// </param>
		private void PutPartnerProfile(string aPartner) {
			// The stored Organization is always the unencoded partner name, so the listing in BU
			// can compare it against the decoded folder name.
			string encoded = n(aPartner);
			// put in the "organization" property
			Bhq f = new Bhq(dataDir + Bhq.hQ() + encoded); 
			ewz.Y(props, "Organization", aPartner);

			// sets the default values.
            if (ewz.g(props, "RequestMDNSigned") == null)
				ewz.Y(props, "RequestMDNSigned", "true");

			if (ewz.g(props, "RequestMDNSynchronous") == null)
				ewz.Y(props, "RequestMDNSynchronous", "true");

			if (ewz.g(props, "RequestMDN") == null)
				ewz.Y(props, "RequestMDN", "false");

			if (ewz.g(props, "RequireSign") == null)
				ewz.Y(props, "RequireSign", "false");

			if (ewz.g(props, "RequireEncrypt") == null)
				ewz.Y(props, "RequireEncrypt", "false");

			if (ewz.g(props, "OptionSign") == null)
				ewz.Y(props, "OptionSign", "false");

			if (ewz.g(props, "OptionEncrypt") == null)
				ewz.Y(props, "OptionEncrypt", "false");

			if (ewz.g(props, "OptionCompress") == null)
				ewz.Y(props, "OptionCompress", "false");

			// The folder layout is created only when the partner directory is new; saving an
			// existing partner never recreates missing subfolders.
			if (!f.pp()) {
				// not exists, create it and set it up.
				if (!f.hT()) {
					string sErr = "Cannot save partner profile: cannot "+
						"create the partner directory.";
					throw new ewr(605, sErr);
				}				
				// When initDirs is false, only the partner directory itself is created, without
				// the Incoming, Logs, Outgoing, Pending, PendingInfo and Sent folders.
				if(initDirs) {
					bool bOkay= true;
					
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "Incoming");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "Logs");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "Outgoing");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "Pending");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "PendingInfo");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					f = new Bhq(dataDir + Bhq.hQ() + encoded + 
						Bhq.hQ() + "Sent");
					if(!f.pp()) {
						bOkay = f.hT();
					}
					if(!bOkay) {
						string sErr = "Could not create partner directory structure.";
						throw new ewr(605, sErr);
					}
				}
			}
			// now spit out a file with all the attributes as they currently are.
			BSL buffer = WriteInfo("PartnerInfo", false);

			byte[] fileBuffer = ewa.BU(buffer.n());
			string myMeConfig = dataDir + Bhq.hQ() + encoded + 
				Bhq.hQ() + "partner.cfg";
			BSC fi = null;
			try {
				fi = new BSC (myMeConfig, false);
				fi.WQ(fileBuffer, 0, fileBuffer.Length);
			}
			catch (System.Exception e) {
				string sErr = "Cannot save partner profile: " + ewr.n(e);
				throw new ewr(605, sErr);
			}
			finally {
                try {
				    if (fi != null)
					    fi.vQ();
                }
                catch (System.IO.IOException){}
			}
		}

		/// <summary>
		///   Deletes the directory of the partner 'aPartner' with all its files.
		/// </summary>
		/// <param name="aPartner">
		///   The name of the partner to delete.
		/// </param>
		private void DeletePartner(string aPartner) {
			props = new System.Collections.Hashtable();
			string encoded = "";
			try {
				encoded = n(aPartner);
				Bhq f = new Bhq(dataDir + Bhq.hQ() + encoded + 
					Bhq.hQ() + "partner.cfg");
				// The deletion happens only when partner.cfg is present. An unknown partner
				// returns without deleting anything or throwing.
				if (f.pp()) {
					if (!DeleteRecursive(new Bhq(dataDir + Bhq.hQ() + encoded)))
						throw new System.IO.IOException("Cannot delete the partner directory.");
				}
			}
			catch(System.Exception) {
				throw new ewr(606, "Cannot load partner profile: no such partner.");
			}
		}

		/// <summary>
		///   The name of the profile currently being edited.
		/// </summary>
		public string j() {
			return selected;
		}

		/// <summary>
		///   The number of partners in the data directory
		/// </summary>
		public int F() {
			return partnerCount;
		}

		/// <summary>
		///   Sets the data directory that holds the profiles.
		/// </summary>
		public void z(string s) {
            // Null or empty clears the data directory without any check. Any other value must name
            // an existing directory, or error 601 is thrown.
            if (s == null || s.Equals(""))
				dataDir = s;
			else {
				try {
					Bhq m = new Bhq(s);
					if (!(m.hl()))
						throw new ewr(601, "Cannot access data directory.");
					dataDir = s;
				} catch (System.Exception) {
					throw new ewr(601, "Cannot access data directory.");
				}
			}
		}

		public string P() {
			// might be zero length.
			return dataDir;
		}

		public bool t() {
            return initDirs;
		}

		public void cn(bool value) {
            initDirs = value;
		}

		public string q() {
			try {
                // These folder getters return null for "self" or when nothing is selected, and
                // also when the path cannot be built.
                if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Deleted");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string g() {
			try {
                if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Incoming");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string BA() {
			try {
                if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Logs");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string BB() {
			try {
				if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Outgoing");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string Bl() {
			try {
				if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Pending");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string Bo() {
			try {
				if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "PendingInfo");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}
		public string BV() {
			try {
                if(!selected.Equals("") && !selected.Equals("self")) {
					Bhq d = new Bhq(dataDir + Bhq.hQ() +
						n(selected) + Bhq.hQ() +
					    "Sent");
					return d.hI();
				}
			}
			catch (System.Exception) {}
			return null;
		}

		public string Bj() {
			return (string) ewz.g(props, "Email");
		}

		public void ci(string s) {
            ewz.Y(props, "Email", s);
		}

		public string BN() {
			return (string) ewz.g(props, "AsyncMDNUrl");
		}

		public void cE(string s) {
            ewz.Y(props, "AsyncMDNUrl", s);
		}

		public string BF() {
			return (string) ewz.g(props, "SSLCertPassword");
		}

		public string Bc() {
			return (string) ewz.g(props, "Url");
		}

		public void cS(string s) {
            ewz.Y(props, "Url", s);
		}

		public string Bm() {
			return (string) ewz.g(props, "Organization");
		}

		public void cj(string s) {
            ewz.Y(props, "Organization", s);
		}

		public etP Bd() {
			string storeType = (string) ewz.g(props, "EncryptionCertStoreType");
			string subject = (string) ewz.g(props, "EncryptionCertSubject");
			string enc = (string) ewz.g(props, "EncryptionCert");
			if(enc == null)
				return null;
			string password = (string) ewz.g(props, "EncryptionCertPassword");
			return CreateCertificate(storeType, enc, password, subject);
		}

		public void ca(etP f) {
            // The store type is kept as its decimal text, so CreateCertificate can read it back
            // with int.Parse.
            ewz.Y(props, "EncryptionCertStoreType", f.vd().ToString() ?? "");
            ewz.Y(props, "EncryptionCert", ewa.Br(f.vv()));
            ewz.Y(props, "EncryptionCertPassword", f.vU());
            ewz.Y(props, "EncryptionCertSubject", f.Ul());
		}

		public etP BP() {
			string storeType = (string) ewz.g(props, "SigningCertStoreType");
			string subject = (string) ewz.g(props, "SigningCertSubject");
            string enc = (string) ewz.g(props, "SigningCert");
			if (enc == null)
				return null;
			string password = (string) ewz.g(props, "SigningCertPassword");
			return CreateCertificate(storeType, enc, password, subject);
		}

        public void cF(etP f)
        {
            ewz.Y(props, "SigningCertStoreType", f.vd().ToString() ?? "");
            ewz.Y(props, "SigningCert", ewa.Br(f.vv()));
            ewz.Y(props, "SigningCertPassword", f.vU());
            ewz.Y(props, "SigningCertSubject", f.Ul());
        }

		public etP BK() {
			string storeType = (string) ewz.g(props, "SSLCertStoreType");
			string subject = (string) ewz.g(props, "SSLCertSubject");
			string enc = (string) ewz.g(props, "SSLCert");
            if (enc == null)
				return null;
			string password = (string) ewz.g(props, "SSLCertPassword");
			return CreateCertificate(storeType, enc, password, subject);
		}

		public void cM(etP f) {
            ewz.Y(props, "SSLCertStoreType", f.vd().ToString() ?? "");
            ewz.Y(props, "SSLCert", ewa.Br(f.vv()));
            ewz.Y(props, "SSLCertPassword", f.vU());
            ewz.Y(props, "SSLCertSubject", f.Ul());
		}

		public bool Bt() {
			return booleanValue((string)ewz.g(props, "OptionSign"));
		}

		public void cz(bool value) {
			ewz.Y(props, "OptionSign", booleanValue(value));
		}

		public bool BI() {
			return booleanValue((string)ewz.g(props, "OptionEncrypt"));
		}

		public void hv(bool value) {
			ewz.Y(props, "OptionEncrypt", booleanValue(value));
		}

		public bool Bs() {
			return booleanValue((string)ewz.g(props, "OptionCompress"));
		}

		public void hc(bool value) {
			ewz.Y(props, "OptionCompress", booleanValue(value));
		}

		public bool Be() {
			return booleanValue((string)ewz.g(props, "RequireSign"));
		}

		public void hh(bool value) {
			ewz.Y(props, "RequireSign", booleanValue(value));
		}

		public bool BW() {
			return booleanValue((string)ewz.g(props, "RequestMDN"));
		}

		public void hn(bool value) {
			ewz.Y(props, "RequestMDN", booleanValue(value));
		}

		public bool Br() {
			return booleanValue((string)ewz.g(props, "RequireEncrypt"));
		}

		public void hb(bool value) {
			ewz.Y(props, "RequireEncrypt", booleanValue(value));
		}

		public bool Bq() {
			// Cause the default is 'true'
			string current = (string)ewz.g(props, "RequestMDNSigned");
			// A missing or empty value counts as true, matching the default written by
			// PutPartnerProfile.
			if (current == null || current.Equals(""))
				return true;
			return booleanValue((string)ewz.g(props, "RequestMDNSigned"));
		}

		public void hi(bool value) {
			ewz.Y(props, "RequestMDNSigned", booleanValue(value));
		}

		public bool Bg() {
			// Cause the default is 'true'
			string current = (string)ewz.g(props, "RequestMDNSynchronous");
			// A missing or empty value counts as true, matching the default written by
			// PutPartnerProfile.
			if (current == null || current.Equals(""))
				return true;
			return booleanValue((string)ewz.g(props, "RequestMDNSynchronous"));
		}

		public void hE(bool value) {
			ewz.Y(props, "RequestMDNSynchronous", booleanValue(value));
		}

		public void hp(string aPartner) {
            GetProfile(aPartner, true);
		}

		public void hW(string aPartner) {
			// selected changes before the data directory check, so it is updated even when that
			// check throws 602.
			selected = aPartner;  
			if (dataDir == null || dataDir.Length == 0)
				// need data dir.
                throw new ewr(602, "This operation requires data directory " +
						"to be set.");
			if(ewa.UT(aPartner, "self"))
				SaveMe();
			else
				PutPartnerProfile(aPartner);
		}

		public void hG(string aPartner) {
			// Removing a profile always leaves nothing selected. For "self", this clears the
			// properties and saves an empty MyInfo element instead of deleting a file.
			selected = "";
			if (dataDir == null || dataDir.Length == 0)
				// need data dir.
                throw new ewr(602, "This operation requires data directory " +
						"to be set.");
			if(ewa.UT(aPartner, "self"))
				PutMeProfile();
			else
				DeletePartner(aPartner);
		}

		public string hT(string aPartner) {
            string oldSelected = selected;
			if (dataDir == null || dataDir.Length == 0)
				// need data dir.
                throw new ewr(602, "This operation requires data directory " +
						"to be set.");
			string s = "";
			// load profile in there.
			try {
				GetProfile(aPartner, true);
				// serialize pointed profile aggregate.
				if (aPartner.Equals("self")) {
					BSL buffer = WriteInfo("MyInfo", true);
					s = buffer.n();
				}
				else {
					BSL buffer = WriteInfo("PartnerInfo", true);
					s = buffer.n();
				}
			}
			finally {
                // The previous profile is reloaded without firing the partner directory event. If
                // nothing was selected before, the requested profile stays loaded.
                if (oldSelected != null && !oldSelected.Equals(""))
					GetProfile(oldSelected, false);
			}
			return s;
		}

		public void hU(string aggregate) {
			try {
				// makeChanges is false here, so the aggregate goes through config.vd instead of
				// config.Gi. Any ewr thrown by the load is wrapped as error 607.
				LoadAggregate(null, aggregate, false);
			} catch (ewr e) {
				throw new ewr(607, "Invalid aggregate: " + ewr.n(e));
			}
		}

		// Counts the partner directories in the data directory and fires an event for each partner.
		public void BU() {
            string oldSelected = selected;
			// The count is reset before the data directory check, so it reads 0 after a failed
			// listing.
			partnerCount = 0;
			if (dataDir == null || dataDir.Length == 0)
				// need data dir.
                throw new ewr(602, "This operation requires data directory " +
						"to be set.");
			Bhq d = new Bhq(dataDir);
			try {
				if (d.hl()) {
					string[] list = d.hO();
					if(list != null) {
                        for (int i = 0; i < list.Length; i ++) {
							try {
                                Bhq dAgg = new Bhq(d.hI(), list[i]);
								if (dAgg.hl()) {
                                    // Every directory entry is loaded as a profile, and any
                                    // failure skips that entry silently. An entry is counted only
                                    // when its stored Organization matches the decoded folder
                                    // name, compared with ewa.UT.
                                    GetProfile(DecodeName(list[i]), false);
									string o = Bm();
									if (ewa.UT(o, DecodeName(list[i]))) {
										partnerCount++;
										if (eventTarget != null)
											eventTarget.FirePartner(Bm(), Bc());
									}
								}
							} catch (System.Exception) {}
						}
					}
				}
				else
					throw new ewr(601, "Cannot access data directory.");
			}
			finally{
                // If no profile was selected before the listing, the properties of the last entry
                // loaded remain.
                if (oldSelected != null && !oldSelected.Equals(""))
					GetProfile(oldSelected, false);
			}
		}

		public string hd(string s) {
			return (string) ewz.g(props, s);
		}

		public void R(string key, string value) {
            ewz.Y(props, key, value);
		}

		public void By() {
			// sends events for all the properties.
			if(eventTarget != null) {				
				System.Collections.IEnumerator dw = ewz.j(props);
				while (dw.MoveNext()) {
					string key = (string) dw.Current;
					string value = (string) ewz.g(props, key);
					eventTarget.FireProperty(key, value);
				}
			}
		}		

		/// <summary>
		/// Clears the configuration object, the data directory, the selection and all properties,
		/// and sets initDirs back to true. The constructor calls this for the initial state.
		/// </summary>
		public void Bh() {
			config.ds();
            config.Gl(true);

            dataDir = "";
            selected = "";
            initDirs = true;
            props.Clear();
        }

		public void Oe(string indir) {
		}
		public void OT(string outdir) {
		}
		public void Ad(string outdir, string msgnum, string err, bool signed) {
		}
		public void Ol(string outdir) {
		}

		public override void FireError(int errCode, string desc) {
			if (eventTarget != null)
				eventTarget.FireError(errCode, desc);
		}
		public void QG(string droppedIn, string[] paths) {}
		public void ON(string outdir) {}
		public void OO(string outdir) {}
		public void Om(string dir) {}
		public void Qr(string outdir, string messageId) {}
		public void AU(string inDir, string fileName, string msgNum, bool dispResult) {}
		public void Qd(string orgIdent, string msgXferAddr) {}
	}
}
