/*
 * Runs one PGP encode or decode pass for Jix and maps named settings onto its fields. Dy stores
 * the operation code in c and refuses to start while c is nonzero. For codes other than 0 and 1,
 * Na prepares the input and output, and the work then branches to encoding (2–4) or decoding
 * (5–8). The memory-mode or streaming routine is picked by kck, and DF closes the streams and
 * handles PGPZip extraction. U reads or writes settings by name, and InvokeAsync starts Dy with
 * operation 6.
 */
using System;
using System.IO;
using System.Security;
using System.Threading.Tasks;

namespace alviVia {
	internal sealed partial class Jix : Jia, Jii, JiN {
		/// <summary>
		/// Operation 6 lands in Dy's decoding branch (5–8) and also in DF's PGPZip extraction range
		/// (5–7).
		/// </summary>
		internal async Task InvokeAsync() {
			await this.Dy(6);
		}

		/// <summary>
		/// Pf is set only while a run is active, that is while c is nonzero; with no run in
		/// progress the call has no effect.
		/// </summary>
		public async Task InterruptAsync() {
			if (this.c != 0) {
				this.Pf = true;
			}
		}

		internal async Task<string> ConfigAsync(Jqu setting) {

			return await this.U(setting);
		}

		/// <summary>
		/// Each branch tests one name with mQ. When mx() is true the branch returns the current
		/// value as a string; otherwise it stores the new value from mJ (string), mZ (int) or mh
		/// (bool) and ends at the final return "". Reading DetachedSignatureData fails the first
		/// test, so it moves on to the later names instead of returning a value.
		/// </summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("DetachedSignatureData") && !setting.mx()) {
				this.DD(setting.mJ());
			} else if (setting.mQ("VersionHeader")) {
				if (setting.mx()) {
					return Jiu.E();
				}

				Jiu.Y(setting.mJ());
			} else if (setting.mQ("KeyIdLength")) {
				if (setting.mx()) {
					return Jiu.kjr.ToString() ?? "";
				}

				// Any value other than 8 is stored as 4, so 6 becomes 4.
				Jiu.kjr = setting.mZ() == 8 ? 8 : 4;
			} else if (setting.mQ("CloseInputStreamAfterProcess") || setting.mQ("CloseInputStreamAfterProcessing")) {
				if (setting.mx()) {
					return this.kcc.ToString() ?? "";
				}

				this.kcc = setting.mh();
			} else if (setting.mQ("CloseOutputStreamAfterProcess") || setting.mQ("CloseOutputStreamAfterProcessing")) {
				if (setting.mx()) {
					return this.kcd.ToString() ?? "";
				}

				this.kcd = setting.mh();
			} else if (setting.mQ("RequireValidSignature")) {
				if (setting.mx()) {
					return this.e.ToString() ?? "";
				}

				this.e = setting.mh();
			} else if (setting.mQ("")) {
				if (setting.mx()) {
					return this.k();
				}

				this.i(setting.mJ());
			} else if (setting.mQ("LogLevel")) {
				if (setting.mx()) {
					return this.kcf.ToString() ?? "";
				}

				this.kcf = setting.mZ();
			} else if (setting.mQ("CompressionLevel")) {
				if (setting.mx()) {
					return this.kcj.ToString() ?? "";
				}

				this.kcj = setting.mZ();
			} else if (setting.mQ("UseMemoryMode")) {
				if (setting.mx()) {
					return this.kck.ToString() ?? "";
				}

				this.kck = setting.mh();
			} else if (setting.mQ("PublicKeyringFile")) {
				if (setting.mx()) {
					return this.Nf();
				}

				this.Dp(setting.mJ());
			} else if (setting.mQ("SecretKeyringFile")) {
				if (setting.mx()) {
					return this.m.F();
				}

				this.m.M(setting.mJ());
			} else if (setting.mQ("AutoSelectDSASignatureHashAlgorithm") || setting.mQ("EnsureValidDSASignatureHashAlgorithm")) {
				if (setting.mx()) {
					return this.kcq.ToString() ?? "";
				}

				this.kcq = setting.mh();
			} else if (setting.mQ("PGPZipDir")) {
				if (setting.mx()) {
					return this.kcx.F();
				}

				this.kcx.M(setting.mJ());
			} else if (setting.mQ("ReadFromProgressEvent")) {
				if (setting.mx()) {
					return this.kcz.ToString() ?? "";
				}

				this.kcz = setting.mh();
			} else if (setting.mQ("WriteToProgressEvent")) {
				if (setting.mx()) {
					return this.kda.ToString() ?? "";
				}

				this.kda = setting.mh();
			} else if (setting.mQ("ProgressEventThreshold")) {
				if (setting.mx()) {
					return this.kco.ToString() ?? "";
				}

				this.kco = setting.mZ();
			} else if (setting.mQ("AllowEmptyInput")) {
				if (setting.mx()) {
					return this.kdb.ToString() ?? "";
				}

				this.kdb = setting.mh();
			} else if (setting.mQ("UseFipsCompliantAlgorithms")) {
				if (setting.mx()) {
					return Jiu.S().ToString() ?? "";
				}

				Jiu.S(setting.mh());
			} else if (setting.mQ("RecursiveDecryptMode")) {
				if (setting.mx()) {
					return this.kdd.ToString() ?? "";
				}

				this.kdd = setting.mZ();
			} else if (setting.mQ("SplitHeaders")) {
				if (setting.mx()) {
					return this.kdc.ToString() ?? "";
				}

				this.kdc = setting.mh();
			} else if (setting.mQ("AllowOldPacketType")) {
				if (setting.mx()) {
					return this.E().ToString() ?? "";
				}

				this.j(setting.mh());
			} else if (setting.mQ("ForceV3Signature")) {
				if (setting.mx()) {
					return this.B().ToString() ?? "";
				}

				this.F(setting.mh());
			} else if (setting.mQ("RequireIntegrityProtectedPacket")) {
				if (setting.mx()) {
					return this.aM().ToString() ?? "";
				}

				this.E(setting.mh());
			} else if (setting.mQ("DeleteOutputFileOnError")) {
				if (setting.mx()) {
					return this.PG.ToString() ?? "";
				}

				this.PG = setting.mh();
			} else if (setting.mQ("RequireEncryption")) {
				if (setting.mx()) {
					return this.aa().ToString() ?? "";
				}

				this.C(setting.mh());
			} else if (setting.mQ("RequireSignature")) {
				if (setting.mx()) {
					return this.aN().ToString() ?? "";
				}

				this.k(setting.mh());
			} else if (setting.mQ("Filename")) {
				if (setting.mx()) {
					return this.kdf.F() ?? "";
				}

				this.kdf.M(setting.mJ());
			} else if (setting.mQ("KeySelectionMethod")) {
				if (setting.mx()) {
					return this.aW().ToString() ?? "";
				}

				this.a(setting.mZ());
			} else if (setting.mQ("UsePlatformAES")) {
				if (setting.mx()) {
					return Jiu.R().ToString() ?? "";
				}

				Jiu.X(setting.mh());
			} else {

				// Names not matched above go to HH, and its result is returned as it is.
				return await this.HH(setting);
			}

			return "";
		}

		internal async Task Dy(int operation) {
			// A second run cannot start while c holds a nonzero operation; it fails with code 129
			// and leaves the active run untouched.
			if (this.c != 0) throw new Jqo(129, Jiu.YP(129));

			Jqo error = null;

			try {
				try {
					// c is set before Na because Na tests it to decide whether to compress PGPZip
					// files for encoding (2–4).
					this.c = operation;
					// Operations 0 and 1 skip stream setup and cleanup and only reach aZ.
					if (this.c != 0 && this.c != 1) {
						await this.Na();
					}

					int state = this.c;
					switch (state) {
						case 0: case 1:
							this.aZ();
							break;
						case 2: case 3: case 4:
							this.Dk("Starting PGP message encoding");

							this.NN();
							if (this.kck) {
								await this.Nd();
							} else {
								await this.Nk();
							}

							this.Dk("Finished PGP message encoding");
							break;
						case 5: case 6: case 7: case 8:
							this.Dk("Starting PGP message decoding");
							// A kdd of 2 forces O to false and 1 forces it to true. Any other
							// value leaves O as it was.
							if (this.kdd == 2) {
								this.O = false;
							} else if (this.kdd == 1) {
								this.O = true;
							}

							this.kch = false;
							this.kci = false;
							if (this.kck) {
								await this.NS();
							} else {
								await this.NT();
							}

							this.HR(this.c);
							this.Dk("Finished PGP message decoding");
							break;
					}
				} catch (Jqo ex) {
					error = ex;
				}
			} finally {
				if (error != null) {
					this.nS(error.n(), error.S());
				}

				// DF runs on failure too and is told whether the run failed, so it can delete a
				// partial output file. c still holds the operation here, which DF needs for its
				// extraction test.
				if (this.c != 0 && this.c != 1) {
					await this.DF(error != null);
				}

				// c is cleared last so that a later Dy call is accepted.
				this.c = 0;
			}

			// The error is thrown again only after the streams are closed and c is reset.
			if (error != null) {
				throw error;
			}
		}

		internal async Task Na() {
			JoP message = new JoP();

			// Byte counters are reset so that progress from the previous run does not carry over.
			this.kcm = this.kcn = 0L;
			this.kcp = 0L;
			this.X = false;
			// This check applies only when output will go to the J file, meaning no progress-event
			// output and no stream already in kcb. If that file exists and f is false, the run
			// stops with 135 before anything is opened.
			if (this.kda == false && this.kcb == null && this.J.L() > 0 && this.f == false
			    && Jiu.YS(this.J.F())) {
				throw new Jqo(135, "OutputFile already exists and Overwrite is False.");
			}

			// When encoding with kcx set, the directory is first compressed into the kbx file or
			// into d in memory. With no input stream already set, the input chosen below then
			// reads from kbx or from d.
			if (this.kcx.L() > 0 && (this.c == 2 || this.c == 3 || this.c == 4)) {
				if (this.kbx.L() > 0 && this.f == false && Jiu.YS(this.kbx.F())) {
					throw new Jqo(135, "PGPZip temp file already exists and Overwrite is False.");
				}
				this.kcy.E();
				this.kcy.Nr(this.f);
				message.M("Starting to compress PGPZip files \"");
				message.j(this.kcx.F());
				message.j("\" to ");
				if (this.kbx.L() > 0) {
					this.kcy.NN(this.kbx.F());
					message.j("\"");
					message.j(this.kbx.F());
					message.j("\"");
				} else {
					this.d.H();
					this.kcy.M(this.d);
					message.j("memory");
				}

				this.Dk(message.F());
				await ((JuK)this.kcy).mA(this.kcx.F());
				await this.kcy.NT();
				this.Dk("Finished compressing PGPZip files");
			}

			// kby and kbz mark whether DF must close the input and output. Streams built here are
			// always closed; a stream already in kca or kcb is closed only if kcc or kcd is set.
			this.kby = this.kbz = false;
			// Input is chosen in this order: progress event, then an existing kca, then the kbx
			// file, then d.
			if (this.kcz) {
				this.Da("Starting to read data from Progress event");
				this.kca = new Jif(this);
				this.kby = true;
			} else if (this.kca == null) {
				if (this.kbx.L() > 0) {
					try {
						this.Dk(String.Concat("Starting to read data from \"", this.kbx.F(), "\""));
						this.kca = new Jaw(this.kbx.F());
					} catch (FileNotFoundException ex) {
						throw new Jqo(115, String.Concat("An I/O exception has occurred: ", Jqo.B(ex)));
					}
				} else {
					this.Da("Starting to read data from InputMessage property");
					this.kca = new JaB(this.d.t());
				}
				this.kby = true;
			} else {
				this.Da("Starting to read data from InputStream property");
				this.kby = this.kcc;
			}
			try {
				// If Qe throws, the input length is recorded as -1.
				this.kcm = this.kca.Qe();
			} catch (Exception) {
				this.kcm = -1L;
			}

			// Output is chosen in the same order: progress event, then an existing kcb, then the J
			// file, then a new Jae.
			if (this.kda) {
				this.Da("Starting to write data to Progress event");
				this.kcb = new Jiq(this);
				this.kbz = true;
			} else if (this.kcb == null) {
				if (this.J.L() > 0) {
					try {
						this.Dk(String.Concat("Starting to write data to \"", this.J.F(), "\""));
						this.kcb = new Jad(this.J.F());
					} catch (FileNotFoundException ex) {
						throw new Jqo(116, String.Concat("An I/O exception has occurred: ", Jqo.B(ex)));
					}
				} else {
					this.Da("Starting to write data to OutputMessage property");
					this.kcb = new Jae();
				}
				this.kbz = true;
			} else {
				this.Da("Starting to write data to OutputStream property");
				this.kbz = this.kcd;
			}
		}

		internal async Task DF(bool failed) {
			JoP message = new JoP();

			if (this.kbx.L() > 0) {
				message.M("Finished reading data from file \"");
				message.j(this.kbx.F());
				message.j("\"");
				this.Dk(message.F());
			} else {
				this.Da("Finished reading data");
			}

			if (this.J.L() > 0) {
				message.M("Finished writing data to file \"");
				message.j(this.J.F());
				message.j("\"");
				this.Dk(message.F());
			} else {
				this.Da("Finished writing data");
			}

			try {
				// Closed streams are set to null, so the next Na builds fresh ones unless a caller
				// supplies new streams.
				if (this.kby && this.kca != null) {
					this.DO("Closing input stream");
					this.kca.QN();
					this.kca = null;
				}

				if (this.kbz && this.kcb != null) {
					this.DO("Closing output stream");
					// The contents of a Jae, read through i(), are copied into kbw before QN
					// closes it, so decoded memory output stays available.
					if (this.kcb is Jae) {
						this.kbw.M(((Jae)(object)this.kcb).i());
					}

					this.kcb.QN();
					try {
						// The output file is deleted only if PG is set, the run failed, output
						// went to a Jad file and J is non-empty. Any error while deleting is
						// ignored.
						if (this.PG && failed && this.kda == false && this.kcb is Jad
						    && this.J.L() > 0) {
							Jiu.YW(this.J.F());
						}
					} catch (Exception) {
					}
					this.kcb = null;
				}
			} catch (IOException) {
				// An IOException while closing either stream is reported as Jqo 116.
				throw new Jqo(116, "Error writing data.");
			}

			// For decoding with kcx set, files are extracted into kcx from the J output file, or
			// from the bytes kept in kbw when J is empty. Operation 8 is not in this range.
			if (this.kcx.L() > 0 && (this.c == 5 || this.c == 6 || this.c == 7)) {
				this.kcy.E();
				this.kcy.Nr(this.f);
				this.kcy.Nf(this.kcx.F());
				message.M("Starting to extract PGPZip files from ");
				if (this.J.L() > 0) {
					this.kcy.NN(this.J.F());
					message.j("\"");
					message.j(this.J.F());
					message.j("\"");
				} else {
					this.kcy.mW(this.kbw.i());
					message.j("memory");
				}

				message.j(" to \"");
				message.j(this.kcx.F());
				message.j("\"");
				bool extracted = false;
				// If Nv throws Jqo, extraction and its log lines are skipped and no error reaches
				// the caller.
				try {
					await this.kcy.Nv();
					extracted = true;
				} catch (Jqo) {
				}

				if (extracted) {
					this.Dk(message.F());
					await this.kcy.B();
					this.Dk("Finished extracting PGPZip files");
				}
			}
		}
	}
}
