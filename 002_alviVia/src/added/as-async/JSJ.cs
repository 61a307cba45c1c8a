namespace alviVia
{
    /// <summary>An output stream that hands each write on to an optional inner stream and copies it to a log channel (the twin of the sync eaJ).</summary>
    internal sealed class JSJ : JaJ
    {
        private readonly JSC logger;
        private readonly string channel;
        private readonly JaJ inner;

        public JSJ(JaJ target, JSC log, string logChannel)
        {
            logger = log;
            channel = logChannel;
            inner = target;
        }

        public override void Wr(int value)
        {
            O(new[] { (byte)value }, 0, 1);
        }

        public override void O(byte[] data, int offset, int length)
        {
            if (inner != null) inner.O(data, offset, length);
            if (logger != null) logger.ce(channel, data, offset, length);
        }

        public override async System.Threading.Tasks.Task N(byte[] data, int offset, int length, System.Threading.CancellationToken token)
        {
            if (inner != null) await inner.N(data, offset, length, token);
            if (logger != null) logger.ce(channel, data, offset, length);
        }

        /// <summary>Flush and close go only to the inner stream.</summary>
        public override void QT()
        {
            if (inner != null) inner.QT();
        }

        public override void QN()
        {
            if (inner != null) inner.QN();
        }
    }
}
