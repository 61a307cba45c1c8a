namespace alviVia
{
    /// <summary>
    /// The callbacks of a sync archive component (twin of the async JfN): data and progress (Wm),
    /// overwrite (KZ, answer in flags[0]), error (bI, skip[0] true ignores it), file start (Is) and
    /// end (rT).
    /// </summary>
    internal interface eze
    {
        void Wm(byte[] data, string text, long bytes, int percent);
        void KZ(string[] names, bool[] flags);
        void bI(string message, int code, int index, string name, bool[] skip);
        void Is(int index, bool[] skip);
        void rT(int index);
    }

    /// <summary>The listener the tar component eru takes from its creator.</summary>
    internal interface ezf : eze
    {
    }

    /// <summary>The listener the bzip2 component takes from its creator (eru hands in erY).</summary>
    internal interface ezB : eze
    {
    }

    /// <summary>The listener the gzip component takes from its creator (eru hands in erq).</summary>
    internal interface ezt : eze
    {
    }

    /// <summary>Accepts a slice of a buffer (the compressed bytes a writer produces).</summary>
    internal interface ezd
    {
        void Wh(byte[] data, int offset, int count);
    }

    /// <summary>Progress of the bzip2 step: bytes and percent.</summary>
    internal interface ezM
    {
        void Kh(long bytes, int percent);
    }

    /// <summary>Progress of the gzip step: bytes and percent.</summary>
    internal interface ezx
    {
        void Kp(long bytes, int percent);
    }
}
