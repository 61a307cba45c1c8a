using System.IO;
using System.IO.Compression;

namespace alviVia
{
    /// <summary>
    /// Reads the data of a gzip stream (RFC 1952), as the AS4 engine takes compressed payloads apart
    /// (the reading twin of ezJ; System.IO.Compression inflates). A stream that is not gzip, or is
    /// cut short, is error 102; j sets the encoding of the header's name and comment.
    /// </summary>
    internal sealed class ezP : BSi
    {
        private readonly GZipStream gzip;
        private string encoding = "";

        public ezP(BSi source)
        {
            gzip = new GZipStream(source, CompressionMode.Decompress, false);
        }

        public void j(string value)
        {
            encoding = value ?? "";
        }

        public override int vW()
        {
            byte[] one = new byte[1];
            return Af(one, 0, 1) > 0 ? one[0] : -1;
        }

        public override int Af(byte[] data, int offset, int length)
        {
            try
            {
                int count = gzip.Read(data, offset, length);
                return count > 0 ? count : -1;
            }
            catch (InvalidDataException ex)
            {
                throw new ewr(102, "Invalid gzip data: " + ex.Message);
            }
        }

        public override void vQ()
        {
            gzip.Dispose();
        }
    }
}
