using System;

namespace alviVia
{
    /// <summary>
    /// A stream read through while the bytes read are logged under an extension (".in", ".out") of
    /// the log (the reading twin of Bxd): the headers given are logged first, ending in one blank line.
    /// </summary>
    internal sealed class eov : BSi
    {
        private readonly BSi inner;
        private readonly eaC log;
        private readonly string extension;

        public eov(BSi inner, eaC log, string extension, string headers)
        {
            this.inner = inner;
            this.log = log;
            this.extension = extension;
            if (log == null || !log.rO() || string.IsNullOrEmpty(headers)) return;
            string text = headers;
            if (!text.EndsWith("\r\n\r\n", StringComparison.Ordinal)) text += text.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n";
            byte[] bytes = ewa.BU(text);
            log.WA(extension, bytes, 0, bytes.Length);
        }

        public override int vW()
        {
            byte[] one = new byte[1];
            return Af(one, 0, 1) > 0 ? one[0] : -1;
        }

        public override int Af(byte[] data, int offset, int length)
        {
            int count = inner.Af(data, offset, length);
            if (count > 0 && log != null) log.WA(extension, data, offset, count);
            return count;
        }

        public override int vA()
        {
            return inner.vA();
        }

        public override void vQ()
        {
            inner.vQ();
        }
    }
}
