using System.IO;

namespace alviVia
{
    /// <summary>A file opened for reading and writing at any position (mode "r" or "rw"): H moves to a position, o writes there, k closes.</summary>
    internal sealed class BSu
    {
        private readonly FileStream file;

        public BSu(Bhq path, string mode)
        {
            file = new FileStream(path.pJ(), mode.Contains("w") ? FileMode.OpenOrCreate : FileMode.Open, mode.Contains("w") ? FileAccess.ReadWrite : FileAccess.Read);
        }

        public void H(long position)
        {
            file.Seek(position, SeekOrigin.Begin);
        }

        public void o(byte[] data, int offset, int length)
        {
            file.Write(data, offset, length);
        }

        public void k()
        {
            file.Close();
        }
    }
}
