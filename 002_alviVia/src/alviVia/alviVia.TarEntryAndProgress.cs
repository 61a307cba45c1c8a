/*
 * Two adapters implement the same callback interface and act on only one event: when data arrives,
 * each passes the position and length to the object given at construction and ignores the bytes
 * and text. Every other callback is empty, so name, socket and port notifications have no effect.
 */
using Encoding = System.Text.Encoding;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
namespace alviVia {
  #pragma warning disable
  internal sealed class Juz: Juf {
    public Juz() {
    }
  }
  internal sealed class JfP: JfK, JfN {
    internal Jfh e;
    public JfP(Jfh e) {
      this.e = e;
    }
    public void AQ(byte[] data, string dataAsText, long pos, int length) {
      // A null target is allowed, and the call then does nothing.
      if (this.e != null)
        this.e.QW(pos, length);
    }
    public void QQ(string[] name, bool[] doNotEncode) {
    }
    public void cy(string socketType, int socketFamily, int protocol, string address, bool[] cancel) {
    }
    public void QK(int port, bool[] cancel) {
    }
    public void Nd(int port) {
    }
  }
  internal sealed class JfJ: Jff, JfN {
    internal JfY s;
    public JfJ(JfY s) {
      this.s = s;
    }
    public void AQ(byte[] data, string dataAsText, long pos, int length) {
      // The null case is skipped here as well.
      if (s != null)
        s.QA(pos, length);
    }
    public void QQ(string[] name, bool[] doNotEncode) {
    }
    public void cy(string socketType, int socketFamily, int protocol, string address, bool[] cancel) {
    }
    public void QK(int port, bool[] cancel) {
    }
    public void Nd(int port) {
    }
  }
}
