using System;

namespace alviVia
{
    /// <summary>A mailbox as an IMAP LIST or LSUB reply names it (the public Mailbox): its name (j), hierarchy delimiter (E) and flags (B).</summary>
    internal sealed class Sm : ICloneable
    {
        private readonly string name, delimiter, flags;

        public Sm(string name, string delimiter, string flags)
        {
            this.name = name ?? "";
            this.delimiter = delimiter ?? "";
            this.flags = flags ?? "";
        }

        public string j() { return name; }
        public string E() { return delimiter; }
        public string B() { return flags; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
