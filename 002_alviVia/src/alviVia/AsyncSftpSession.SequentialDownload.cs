/*
 * Downloads one or more remote files by issuing chunked read requests in turn over a set of open
 * handles and writing each returned chunk to that file's local output. Handles come either from
 * the queue `l` through `YA`, or from one file opened here when the queue is empty. After each
 * pass, finished or failed handles are swept out, and in queue mode the set is refilled. `YE`
 * receives whatever handles remain, even on an exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
	internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ
	{
		public async Task Y6()
		{
			Joi handles = new Joi();
			bool single = false;
			bool openedHere = false;

			if (l.Count > 0)
			{
				await YA(handles);
			}
			else
			{
				openedHere = true;
				single = true;

				JSv opened = await D(lgl, s);
				opened.u = c;
				try
				{
					// If output setup throws, the remote handle is closed best-effort, any close
					// error is swallowed, and the setup error is rethrown.
					if (lgp != null) opened.P(lgp, cdk); else opened.E(lgn, x);
				}
				catch (Jqo openError)
				{
					try
					{
						await opened.cF();
						await YQ(opened.n());
					}
					catch (Jqo)
					{
					}
					throw openError;
				}

				handles.Add(opened);
				n(1, opened.ca(), opened.cj());
				s = 0;
			}

			if (!Ay()) throw new Jqo(32000, "Connection closed unexpectedly.");

			try
			{
				while (true)
				{
					bool removed = false;

					// Each pass sends at most one read per live handle.
					for (int index = 0; index < handles.Count; index++)
					{
						if (!Ay()) throw new Jqo(32000, "Connection closed unexpectedly.");

						await wl();
						((JY)this).V();

						JSv file = (JSv)handles[index];

						if (file.cn())
						{
							removed = true;
							continue;
						}

						Jqo error = null;
						bool finished = false;

						try
						{
							Kf request = JCB.w((byte)5);
							request.Ud(file.n());
							request.UK(file.i());
							// The read length is the smaller of `lgj.w()` and `lgr`.
							if (lgj.w() < lgr) request.UA(lgj.w()); else request.UA(lgr);

							Kf response = await t(request, 103, 1, "Read remote file");

							if (AsyncSshTransport.bF(response) == 103)
							{
								bool last = false;
								byte[] data = response.YW();

								// With u=1000 and cS()=900, a 200-byte reply is cut to 100 bytes
								// and marked last.
								if (file.u > 0 && data.Length + file.cS() > file.u)
								{
									data = JqY.S(data, 0, (int)(file.u - file.cS()));
									last = true;
								}

								file.a(file.i() + data.Length);
								file.aa(data.Length);

								JaJ output = file.M();
								if (output != null)
								{
									if (y == 1 && JCB.j(lhh, lhg)) await JCB.H(output, data, lhg, lhh); else output.Wr(data);
								}

								// With i()=512 and E()=2048 this gives 25; E()==0 gives -1.
								int percent = file.E() != 0 ? (int)(file.i() / (double)file.E() * 100d) : -1;

								// `M` may set `stop[0]` to end this file early.
								bool[] stop = new bool[] { last };
								M(1, file.ca(), file.cj(), file.i(), percent, data, stop);
								finished = stop[0];
							}
							else if (AsyncSshTransport.bF(response) == 101)
							{
								// A 101 reply finishes the file only when f==1.
								finished = f == 1;
							}
						}
						catch (Jqo ex)
						{
							error = ex;
						}
						catch (IOException ex)
						{
							error = new Jqo(304, "Cannot write LocalFile: " + Jqo.B(ex));
						}

						if (finished || error != null)
						{
							removed = true;
							await file.cF();

							// For error code 201 the remote close is skipped.
							if (error == null || error.n() != 201)
							{
								try
								{
									await YQ(file.n());
								}
								catch (Jqo closeError)
								{
									if (error == null) error = closeError; else g(closeError.n(), "Failed to close remote file: " + closeError.S(), file.ca(), file.cj());
								}
							}
						}

						if (error != null)
						{
							// In single mode errors propagate; otherwise they are reported and the
							// other files continue.
							if (single) throw error;
							g(error.n(), error.S(), file.ca(), file.cj());
						}
						else if (finished)
						{
							u(1, file.ca(), file.cj());
							if (lhd) L(file.ca(), file.F(), file.j(), file.a());
						}
					}

					if (removed)
					{
						int position = 0;
						while (position < handles.Count)
						{
							JSv entry = (JSv)handles[position];
							// The index advances only past kept entries, so removal skips nothing.
							if (entry.cn()) handles.RemoveAt(position); else position++;
						}
					}

					if (!openedHere)
					{
						await cT(0);
						await YA(handles);
					}

					if (handles.Count <= 0) break;

					// `single` stays true only while one handle is left.
					single = single && handles.Count <= 1;
				}
			}
			finally
			{
				await YE(handles);
			}
		}
	}
}
