/*
 * Most methods store any string argument in a field or through hd, then await hy with a fixed
 * numeric code; the others connect on demand or send a stream.
 */
using System;
using System.Threading.Tasks;

namespace alviVia{
    internal sealed partial class AsyncFtpSession : Sz
    {
		internal async Task RunBaseActionAsync() {
			await cd();
		}
		internal async Task L()
		{
			await hy(4);
		}
		internal async Task cj(string value) {
			dlr = value;
			await hy(7);
		}
		internal async Task EE() {
			await hy(8);
		}
		internal async Task B() {
			await hy(3);
		}
		internal async Task q() {
			await hy(9);
		}
		internal async Task RunAction17Async(string value) {
			// A null argument is stored as an empty string.
			this.v = value != null ? value : "";
			await hy(17);
		}
		internal async Task n() {
			await hy(5);
		}
		internal async Task EnsureConnectedAsync() {
			// Connects only when Ay() is false, logging host and port first.
			if (!Ay()) {
				FirePITrail(2, string.Concat(new string[] { "Connecting to FTP server at ", AI(), ":", tV().ToString(), "." }));
				be(true);
				await OW();
			}
		}
		internal async Task bU() {
			await hy(13);
		}
		internal async Task cE(string value) {
			hd(value);
			await hy(10);
		}
		internal async Task cS(string value) {
			hd(value);
			await hy(11);
		}
		internal async Task EO() {
			await hy(2);
		}
		internal async Task ca(JaJ stream) {
			await w(stream);
			// base.i is cleared only when a stream was passed, after w completes.
			if (stream != null) {
				base.i = "";
			}
		}
		internal async Task cM(JaJ stream) {
			a(stream);
			if (stream != null) {
				base.i = "";
			}
		}
		internal async Task SendBytesAsync(byte[] data) {
			// The new JaB is never null, so ca always clears base.i afterwards.
			await ca(new JaB(data));
		}
	}
}
