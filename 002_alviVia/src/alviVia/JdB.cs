using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia
{
/// <summary>
/// A hashing filter.
/// </summary>
internal sealed class JdB : JaJ {
	
   internal JdB(string algorithm, JaJ stream) : this(dL.F(algorithm), stream) {
	}
  
  private HashAlgorithm hash = null;
  
  private JaJ output = null;
  
  private bool finished = false;

	/// <summary>
	/// Creates a new hashing filter, specifying the algorithm to use and the underlying stream.
	/// </summary>
	/// <param name="algorithm">The hash algorithm</param>
	/// <param name="stream">The stream the data is passed on to</param>
	internal JdB(HashAlgorithm algorithm, JaJ stream) {
		hash = algorithm;
		output = stream;
	}

	/// <summary>
	/// Writes one byte to the underlying stream and the hash.
	/// </summary>
	/// <param name="value">A byte to write</param>
	public override void Wr(int value) {
		O(new byte[] {(byte) (value)}, 0, 1);
	}

	/// <summary>
	/// Writes a byte array to the underlying stream and the hash.
	/// </summary>
	/// <param name="buffer">A byte array to write</param>
	public override void Wr(byte[] buffer) {
	  O(buffer, 0, buffer.Length);
  }

	/// <summary>
	/// Writes a segment from a byte array to the underlying stream
	/// and the hash.
	/// </summary>
	/// <param name="buffer">An array to write</param>
	/// <param name="offset">The offset from where to start writing</param>
	/// <param name="count">The amount of bytes to write</param>
	public override void O(byte[] buffer, int offset, int count) {
		// Data goes to the underlying stream before hashing, so if the write throws, the hash
		// never covers bytes that were not written.
		output.O(buffer, offset, count);
		try {
			// Output buffer and offset equal the input, so the bytes are hashed in place and
			// nothing is copied.
			hash.TransformBlock(buffer, offset, count, buffer, offset);
		}
		catch (CryptographicException) {
			throw new IOException("Could not compute hash.");
		}
	}

    public override async Task N(byte[] buffer, int offset, int count, CancellationToken token)
    {
        // Same order as the synchronous write: pass the data on first, then hash it.
        await output.N(buffer, offset, count, token);
        try
        {
            hash.TransformBlock(buffer, offset, count, buffer, offset);
        }
        catch (CryptographicException)
        {
            throw new IOException("Could not compute hash.");
        }
    }

	  /// <summary>
	  /// The final block can be taken only once; the flag is set even on failure so a later call
	  /// does not run it again.
	  /// </summary>
	  private void Finish() {
		try {
			hash.TransformFinalBlock(new byte[0], 0, 0);
		}
		catch (CryptographicException) {
			throw new Jqo(751, "Could not compute hash.");
		}
		finally {
			finished = true;
		}
	}

	/// <summary>
	/// Returns the hash of the data written so far.
	/// </summary>
	/// <returns>A byte array representing the hash of
	/// the data written so far</returns>
	public byte[] S() {
		// The first call seals the hash; bytes written after that are passed on to the stream but
		// are not hashed.
		if (!finished)
			Finish();
		return dL.L(hash);
	}

  public override void QT() {
	  output.QT();
  }

    public override async Task Wx(CancellationToken token)
    {
        await output.Wx(token);
    }

  public override void QN() {
		// Flushes before closing the underlying stream, then seals the hash so it stays readable
		// after close.
		QT();
	  output.QN();
		if (!finished)
			Finish();
	}
}
}
