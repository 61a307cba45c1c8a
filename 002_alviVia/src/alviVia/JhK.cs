/*
 * Wraps a source JaJ stream as a readable stream whose output is a framed, compressed copy of the
 * source bytes. The constructor builds a nested structure with fixed object-identifier strings,
 * encodes it once, and keeps two byte ranges of that encoding: one emitted before the content and
 * one after it. Each read pulls from a five-stage state machine in readNextBlock or
 * readNextBlockAsync: header, optional password, compressed chunks each prefixed by CODER's tag
 * and length, trailer, then end of output. The sync and async paths share block, blockPos,
 * blockLength and state, so mixing them continues the same output.
 */
namespace alviVia
{
    using System;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Threading.Tasks;

    #region EDINETCompressStream

    internal sealed class JhK : JaJ 
    {
    /// <summary>
    /// Number of valid bytes in block: -1 marks end of output, and 0 makes every reader fetch the
    /// next block.
    /// </summary>
    private int blockLength;
    private JaJ baseStream = null;
    private byte[] block = new byte[0];
    private int blockPos = 0;
    private byte[] headerBytes = null;
    private byte[] trailerBytes = null;
    /// <summary>
    /// Stage of readNextBlock: 0 header, 1 password, 2 compressed data, 3 trailer, 4 end.
    /// </summary>
    private int state = 0;
    private string password = "";
    private JqS compressor = null;
    private JSC logger = null;

    internal JhK(JaJ stream, string passWord, JSC log) 
    {
      baseStream = stream;
      password = passWord;
      logger = log;

      rz compressed = new rz();
      compressed.gov.I.t = "1.2.840.113549.1.9.16.3.8";

      compressed.gov.R.V(false);
      compressed.s.gon.v = new vz();

      compressed.s.v.t = "1.2.840.113549.1.7.1";

      rP contentInfo = new rP();
      contentInfo.gon.v = compressed;
      contentInfo.v.t = "1.2.840.113549.1.9.16.1.9";

      var encoded = contentInfo.t();

      // The encoding is split at encoded.I: offset 0 with length encoded.I forms the header, and
      // the rest of encoded.Y from encoded.I onward forms the trailer, so the stream's content
      // sits between them.
      headerBytes = JqY.S(encoded.Y, 0, encoded.I);
      trailerBytes = JqY.S(encoded.Y, encoded.I, encoded.Y.Length - encoded.I);

      compressor = new JqS();
    }

    public override int Ql() 
    {
      // A loop rather than one fetch, because a stage can produce an empty block (a password or
      // compressor result of length 0) and the next stage must then be tried.
      while (blockPos >= blockLength)
      {
        readNextBlock();

        if (blockLength < 0)
        {
          return -1;
        }
      }

      return block[blockPos++];
    }

    /// <summary>
    /// Delegates to T over the whole buffer; like T it returns fewer than buffer.Length bytes only
    /// at end of output.
    /// </summary>
    public override int Wd(byte[] buffer) 
    {
      return T(buffer, 0, buffer.Length);
    }

    public override async Task<int> WG(byte[] buffer) 
    {
        return await k(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// Fills buffer from offset until count bytes are copied or the state machine reports end
    /// (blockLength -1), fetching new blocks as each is used up.
    /// </summary>
    public override int T(byte[] buffer, int offset, int count) 
    {
      int numRead = 0;

      while (numRead < count) 
      {
        // do we need to read another block?
          if (blockPos >= blockLength)
          {
              readNextBlock();
          }

        // check for EOF
          if (blockLength < 0)
          {
              break;
          }

        // Copies whatever is smaller, the bytes still wanted or the bytes left in the block; for
        // an empty block this is 0 and the loop fetches again.
        int numRem = Math.Min(count - numRead, blockLength - blockPos);
        Array.Copy(block, blockPos, buffer, offset + numRead, numRem);
        numRead += numRem;
        blockPos += numRem;
      }

      return numRead;
    }

    /// <summary>
    /// Async mirror of T.
    /// </summary>
    public override async Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken token) 
    {
      int numRead = 0;

      while (numRead < count) 
      {
        // do we need to read another block?
          if (blockPos >= blockLength)
          {
              await readNextBlockAsync();
          }

        // check for EOF
          if (blockLength < 0)
          {
              break;
          }

        int numRem = Math.Min(count - numRead, blockLength - blockPos);
        Array.Copy(block, blockPos, buffer, offset + numRead, numRem);
        numRead += numRem;
        blockPos += numRem;
      }

      return numRead;
    }

    public override int Qe() 
    {
      // Unread bytes of the current block plus whatever the source reports, clamped at 0, since
      // blockLength is -1 after the end.
      int numAvail = (blockLength - blockPos) + baseStream.Qe();
      return numAvail > 0 ? numAvail : 0;
    }

  public override void QN()
  {
    // Forwarded to the source stream.
    baseStream.QN();
  }

    /// <summary>
    /// Replaces block with the next piece of output and advances state; blockPos is reset so
    /// readers start at the new block's first byte.
    /// </summary>
    private void readNextBlock() 
    {
      // reset the block buffer
      blockLength = blockPos = 0;

      switch (state) 
      {
        // output the identification header
        case 0:
          block = JqY.w(headerBytes);
          blockLength = block.Length;

          if (password.Length > 0)
          {
              state = 1;
          }
          else
          {
              state = 2;
          }
          break;
        // output the password, encode as ASCII and DER
        case 1:
          state = 2;
          Byte[] passWordOctet = compressor.Y(JqY.Ux(password));
          // The +6 leaves room for CODER's longest prefix: one tag byte, one length-of-length byte
          // and up to four length bytes.
          if (passWordOctet.Length != 0)
          {
              // First process password
              block = new Byte[passWordOctet.Length + 6];
              // Encode octet header
              int headerCount = CODER(block, passWordOctet.Length);
              Array.Copy(passWordOctet, 0, block, headerCount, passWordOctet.Length);
              blockLength = passWordOctet.Length + headerCount;
          }
          break;
        case 2:
          // The source is read in chunks of at most 65536 bytes; a read of 0 or less ends the data
          // stage.
          byte[] inBytes = new byte[0x10000];
          int numRead = baseStream.Wd(inBytes);

          byte[] blockBytes = null;

          // more data to read?
          if (numRead > 0) 
          {
              // compress the next block
              blockBytes = compressor.g(inBytes, 0, numRead);
          }
          else 
          {
              // no, finish compression
              blockBytes = compressor.n();
              state = 3;
          }
          // An empty result leaves blockLength at 0, so no empty octet is written and the caller
          // simply asks for the next block.
          if (blockBytes.Length != 0)
          {
              // First process compressed data
              block = new Byte[blockBytes.Length + 6];
              // Encode octet header
              int dataHeaderCount = CODER(block, blockBytes.Length);
              Array.Copy(blockBytes, 0, block, dataHeaderCount, blockBytes.Length);
              blockLength = blockBytes.Length + dataHeaderCount;
          }
          break;

        // output the end content octet
        case 3:
          block = JqY.w(trailerBytes);
          blockLength = block.Length;
          state = 4;
          break;

        // nothing to return, eof
        case 4:
          block = new byte[0];
          // Every later fetch lands here again, so readers keep seeing end of output and the
          // message is logged on each such call.
          blockLength = -1;
          E(logger, 1, "Compression complete", "INFO");
        break;
      }
    }

      /// <summary>
      /// Async mirror of readNextBlock, awaiting the source and compressor instead of blocking;
      /// state changes are the same.
      /// </summary>
      private async Task readNextBlockAsync()
      {
          // reset the block buffer
          blockLength = blockPos = 0;
  
          switch (state) 
          {
            // output the identification header
            case 0:
              block = JqY.w(headerBytes);
              blockLength = block.Length;
  
              if (password.Length > 0)
              {
                  state = 1;
              }
              else
              {
                  state = 2;
              }
              break;
            // output the password, encode as ASCII and DER
            case 1:
              state = 2;
              Byte[] passWordOctet = await compressor.w(JqY.Ux(password));
              if (passWordOctet.Length != 0)
              {
                  // First process password
                  block = new Byte[passWordOctet.Length + 6];
                  // Encode octet header
                  int headerCount = CODER(block, passWordOctet.Length);
                  Array.Copy(passWordOctet, 0, block, headerCount, passWordOctet.Length);
                  blockLength = passWordOctet.Length + headerCount;
              }
              break;
            case 2:
              byte[] inBytes = new byte[0x10000];
              int numRead = await baseStream.WG(inBytes);
  
              byte[] blockBytes = null;
  
              // more data to read?
              if (numRead > 0) 
              {
                  // compress the next block
                  blockBytes = await compressor.L(inBytes, 0, numRead);
              }
              else 
              {
                  // no, finish compression
                  blockBytes = await compressor.i();
                  state = 3;
              }
              if (blockBytes.Length != 0)
              {
                  // First process compressed data
                  block = new Byte[blockBytes.Length + 6];
                  // Encode octet header
                  int dataHeaderCount = CODER(block, blockBytes.Length);
                  Array.Copy(blockBytes, 0, block, dataHeaderCount, blockBytes.Length);
                  blockLength = blockBytes.Length + dataHeaderCount;
              }
              break;

            // output the end content octet
            case 3:
              block = JqY.w(trailerBytes);
              blockLength = block.Length;
              state = 4;
              break;

            // nothing to return, eof
            case 4:
              block = new byte[0];
              blockLength = -1;
              E(logger, 1, "Compression complete", "INFO");
            break;
        }
      }

      /// <summary>
      /// Writes tag 4 and a DER length into en, returning the prefix size. Under 128 the length is
      /// one byte: 5 gives [4, 5], size 2. Otherwise p counts the length's significant bytes: 300 =
      /// 0x12C gives p = 2, so [4, 0x82, 0x01, 0x2C], size 4.
      /// </summary>
      private static int CODER(Byte[] en, int len)
      {
          int R = 0;
          en[R++] = 4;
          if (len < 128)
          {
              en[R++] = (Byte)len;
          }
          else
          {
              int p = 0;
              for (int k = 0; k < 4; k++)
                  if ((len >> (8 * k)) != 0)
                      p = k + 1;

              en[R++] = (byte)(p | 0x80);

              for (int h = p; h > 0; h--)
                  en[R++] = (Byte)((len >> (8 * h - 8)) & 0xff);
          }
          return R;
      }
  
      /// <summary>
      /// Writes only when a logger is present, its yO() is at least level, and its yT() returns
      /// true.
      /// </summary>
      private static void E(JSC log, int level, string message, string category)
      {
          if (log != null && log.yO() >= level && log.yT())
          {
              log.cv(level, message, category);
          }
      }
    }

    #endregion // EDINETCompressStream
}
