/*
 * Streams local data to a remote server in chunked requests labeled "Write remote file", and adds
 * helpers that resolve and probe remote paths. lCc either gets its entries from YA or builds one
 * entry itself from the caller stream lgq or the local path lgn. It then loops over the open
 * entries, reading up to lgr bytes per entry on each pass, until none remain. With one entry,
 * writes are queued in a pending list and their replies collected later; with a list, each packet
 * goes through t. wG and wX send single requests and read the session field f to tell a missing
 * path from other replies.
 */
#region

using System;
using System.IO;
using System.Threading.Tasks;

#endregion

namespace alviVia{
using nsoftware.IPWorksEDI;
	internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ{
		public async Task lCc()
		{
			// files holds the entries still being uploaded; entries are dropped once cn() reports
			// them.
			Joi files = new Joi();
			// throwOnError and pending are set only on the single-entry path; a non-null pending
			// selects queued writes.
			bool throwOnError = false;
			Joi pending = null;
			this.bO();
			// A non-empty l means the entries come from YA; otherwise one entry is built here, and
			// its errors are thrown rather than reported.
			if (this.l.Count > 0)
			{
				await this.YA(files);
			}
			else
			{
				pending = new Joi();
				throwOnError = true;
				// size is a one-element array so JSv.a can hand back the length it finds.
				long[] size = new long[1];
				JaJ localStream = null;
				try
				{
					if (this.lgq == null)
					{
						// JSv.a is called only when no caller stream lgq was given.
						localStream = JSv.a(this.lgn, size, this.s);
					}
				}
				catch (Jqo)
				{
					if (localStream != null)
					{
						try
						{
							localStream.QN();
						}
						catch (IOException)
						{
						}
					}
					throw;
				}

				JSv file = null;
				try
				{
					file = await this.D(this.lgl, this.s);
				}
				catch (Jqo)
				{
					if (localStream != null)
					{
						try
						{
							localStream.QN();
						}
						catch (IOException)
						{
						}
					}
					// The caller-supplied stream is closed here only when cdk is set.
					if (this.lgq != null && this.cdk)
					{
						try
						{
							this.lgq.QN();
						}
						catch (IOException)
						{
						}
					}
					throw;
				}

				Jqo openError = null;
				try
				{
					if (this.lgq != null)
					{
						try
						{
							// When s is positive, s bytes of lgq are skipped first; a failure is
							// reported with FireError 305 and the upload goes on.
							if (this.s > 0L)
							{
								this.lgq.KT(this.s);
							}
						}
						catch (IOException)
						{
							this.FireError(305, "Failed to skip '" + this.s.ToString() + "' bytes for upload stream.");
						}
						file.o("", this.lgq, this.cdk);
						try
						{
							// With lgi equal to 4 the skipped bytes count toward the total: s =
							// 100 and Qe() = 900 give 1000, matched by aM(s) below.
							file.S(this.lgq.Qe() + (this.lgi == 4 ? this.s : 0L));
						}
						catch (IOException)
						{
						}
					}
					else
					{
						file.o(this.lgn, localStream, true);
						// The same rule applies to a local file: size 1000 and s = 100 give 1000
						// when lgi is 4, else 900.
						file.S(size[0] - (this.lgi == 4 ? 0L : this.s));
					}
					if (this.lgi == 4)
					{
						file.aM(this.s);
					}
				}
				catch (Jqo ex)
				{
					openError = ex;
				}
				// On failure the entry goes through cF and YQ before the first error is rethrown;
				// errors from that cleanup are dropped.
				if (openError != null)
				{
					try
					{
						await file.cF();
						await this.YQ(file.n());
					}
					catch (Jqo)
					{
					}
					throw openError;
				}
				files.Add(file);
				this.n(0, file.ca(), file.cj());
				// s is cleared so a later call does not reuse the offset.
				this.s = 0L;
			}

			if (!this.Ay())
			{
				string message = "Connection closed unexpectedly.";
				throw new Jqo(32000, message);
			}
			try
			{
				// One buffer of lgr bytes is reused for every read across all entries.
				byte[] buffer = new byte[this.lgr];

				do
				{
					bool changed = false;
					for (int i = 0; i < files.Count; i++)
					{
						if (!this.Ay())
						{
							string message = "Connection closed unexpectedly.";
							throw new Jqo(32000, message);
						}
						await this.wl();
						((JY)this).V();
						JSv current = (JSv)files[i];
						// Entries already done only mark the list for pruning.
						if (current.cn())
						{
							changed = true;
							continue;
						}
						if (this.lhi && current.ci() == null)
						{
							current.B(new NC().u(this.lhk));
						}
						Jqo error = null;
						bool finished = false;
						byte[] chunk = null;
						try
						{
							int count = await current.z().k(buffer, 0, buffer.Length);
							// A zero-length read ends the entry, unless lhi is set and ci() still
							// compares above NC.g(); then the entry is retried on the next pass.
							if (!(count > 0))
							{
								if (this.lhi && current.ci().g(NC.g()) > 0)
								{
									continue;
								}
								finished = true;
							}
							if (!finished)
							{
								Kf packet = JCB.w(6);
								packet.Ud(current.n());
								packet.UK(current.i());
								// When y is 1 and JCB.j accepts lhh and lhg, JCB.o's output
								// replaces the chunk, and its length may differ; without lhi, E()
								// shifts by the difference, so 100 bytes read that become 104
								// raise the total by 4.
								if (this.y == 1 && JCB.j(this.lhh, this.lhg))
								{
									int originalCount = count;
									chunk = JCB.o(buffer, this.lhh, this.lhg, count);
									count = chunk.Length;
									packet.Y(chunk, 0, count);
									if (!this.lhi)
									{
										current.S(current.E() + (count - originalCount));
									}
								}
								else
								{
									packet.Y(buffer, 0, count);
									chunk = new byte[count];
									Array.Copy(buffer, 0, chunk, 0, count);
								}
								this.f = 0;
								// Each queued write stores b in pending; past 200 entries cT(0) is
								// awaited, then replies are taken in order while lgw is non-empty,
								// keeping only the first error.
								if (pending != null)
								{
									await this.Yj(packet);
									pending.Add(this.b);
									if (pending.k() > 200)
									{
										await this.cT(0);
									}
									while (this.lgw.Count > 0)
									{
										try
										{
											await this.H(101, 0, (int)pending[0], "Write remote file");
										}
										catch (Jqo ex)
										{
											if (error is null)
											{
												error = ex;
											}
										}
										finally
										{
											pending.RemoveAt(0);
										}
									}
								}
								else
								{
									await this.t(packet, 101, 0, "Write remote file");
								}
								// The offset advances by the bytes sent, which can differ from the
								// bytes read after the conversion above.
								current.a(current.i() + count);
								current.aM(count);
								// Percent is -1 when E() is zero or lhi is set; otherwise 250 sent
								// of 1000 gives 25.
								int percent = !(current.E() == 0L || this.lhi) ? (int)((double)current.cE() / current.E() * 100.0) : -1;
								bool[] cancel = new bool[1];
								this.M(0, current.ca(), current.cj(), current.cE(), percent, chunk, cancel);
								// Setting cancel in the M handler ends this entry as though it had
								// finished normally.
								finished = cancel[0];
								if (this.lhi)
								{
									current.B(new NC().u(this.lhk));
								}
								packet = null;
								cancel = null;
							}
						}
						catch (Jqo ex)
						{
							error = ex;
						}
						catch (IOException ex)
						{
							string message = "Cannot read LocalFile: " + Jqo.B(ex);
							error = new Jqo(305, message);
						}
						Kf attributes = null;
						if (finished || !(error is null))
						{
							changed = true;
							// Yb runs before cF, and only for an entry that ended without error
							// while lhd is set.
							if (error is null && finished && this.lhd)
							{
								attributes = this.Yb(current);
							}
							await current.cF();
							try
							{
								// Queued writes are drained before YQ, and pending becomes null,
								// which enables the refill step after the pass.
								while (pending != null && pending.Count > 0)
								{
									try
									{
										await this.H(101, 0, (int)pending[0], "Write remote file");
									}
									catch (Jqo ex)
									{
										if (error is null)
										{
											error = ex;
										}
									}
									finally
									{
										pending.RemoveAt(0);
									}
								}
								pending = null;
								await this.YQ(current.n());
							}
							catch (Jqo ex)
							{
								error = ex;
							}
						}
						if (!(error is null))
						{
							// In single-entry mode the error is thrown; otherwise it is reported
							// through g and the loop moves to the next entry.
							if (throwOnError)
							{
								throw error;
							}
							this.g(error.n(), error.S(), current.ca(), current.cj());
						}
						else if (finished)
						{
							if (attributes != null)
							{
								try
								{
									// A failure here is reported with code 1100 and does not fail
									// the upload.
									await this.t(attributes, 101, 0, "Set file properties");
								}
								catch (System.Exception ex)
								{
									this.FireError(1100, "Failed to set remote file times. (" + Jqo.B(ex) + ")");
								}
							}
							this.u(1, current.ca(), current.cj());
						}
						current = null;
						error = null;
						chunk = null;
						attributes = null;
					}
					int index = 0;
					// Pruning runs only after a pass that ended or skipped an entry; the index
					// stays put after a removal, so no entry is skipped.
					while (changed && index < files.Count)
					{
						JSv entry = (JSv)files[index];
						if (entry.cn())
						{
							files.RemoveAt(index);
						}
						else
						{
							index++;
						}
					}
					// Once no queue is active, YA may add further entries before the loop test.
					if (pending == null)
					{
						await this.cT(0);
						await this.YA(files);
					}
					if (files.Count > 0)
					{
						// Once false, throwOnError stays false, and it also turns false whenever
						// more than one entry remains.
						throwOnError = throwOnError && !(files.Count > 1);
					}
				} while (files.Count > 0);
				buffer = null;
			}
			finally
			{
				// YE receives whatever entries remain, even when an exception is leaving the
				// method.
				await this.YE(files);
			}
		}

		public async Task Yh()
		{
			if (this.lhj)
			{
				await Jq.I(this.biz, 0);

				// lgg is read only after Jq.I completes, so a flag set during the wait is still
				// seen.
				bool interrupted = this.lgg;
				if (interrupted)
				{
					throw new Jqo(301, "Interrupted.");
				}
			}
		}
		public async Task<string> wG(string path)
		{
			Kf request = JCB.w(16);
			request.D(path, ((JY)this).j());
			string message;
			// A trailing byte from lhm is added only for the values 2 and 3.
			if (this.lhm == 2 || this.lhm == 3)
			{
				request.UC((byte)lhm);
			}
			Kf result = await this.t(request, 104, 2, "Canonicalize path");

			Kf response = result;
			result = null;
			// A reply that leaves f at 2 means the path was not found and is thrown as 1106.
			if (this.f == 2)
			{
				message = "Cannot resolve path \"" + path + "\": path does not exist.";
				throw new Jqo(1106, message);
			}
			response.YD();
			path = response.UQ(((JY)this).j());
			// The returned path always ends with JCi.e, which is appended when the reply lacks it.
			if (!path.EndsWith(JCi.e, System.StringComparison.Ordinal))
			{
				path = path + JCi.e;
			}
			return path;
		}
		public async Task<bool> wW()
		{
			return await this.Yn(this.lgl);
		}
		public async Task<bool> wX(string path)
		{
			if (!this.Ay())
			{
				return false;
			}
			// Paths not starting with JCB.S(lhc, JY.bio) are first combined with h through JCB.w.
			if (!path.StartsWith(JCB.S(lhc, JY.bio), System.StringComparison.Ordinal))
			{
				path = JCB.w(lhc, this.h, path);
			}
			Kf request = JCB.w(17);
			request.D(path, ((JY)this).j());
			// UA(0) is added only when lgd is at least 4.
			if (this.lgd >= 4)
			{
				request.UA(0);
			}
			Kf result = await this.t(request, 105, 2, "Get file properties");

			Kf response = result;
			result = null;
			// A 101 reply counts as existing unless f is 2; any other reply counts only if it is
			// 105.
			if (AsyncSshTransport.bF(response) == 101)
			{
				return this.f != 2;
			}
			else
			{
				return AsyncSshTransport.bF(response) == 105;
			}
		}

		public async Task wd()
		{
			// With lhy set, the result of lhu.Nx(false) is kept in lgz; otherwise Y(13) is awaited
			// and nothing is stored.
			if (this.lhy)
			{
				this.lgz = await this.lhu.Nx(false);
			}
			else
			{
				await this.Y(13);

			}
		}
	}
}
