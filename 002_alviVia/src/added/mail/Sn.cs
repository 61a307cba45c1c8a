using System;

namespace alviVia
{
    /// <summary>
    /// What an IMAP FETCH told of one message (the public MessageInfo): its number or UID,
    /// subject, date, sender, flags and size.
    /// </summary>
    internal sealed class Sn : ICloneable
    {
        private readonly string id, subject, date, from, flags;
        private readonly long size;

        public Sn(string id, string subject, string date, string from, string flags, long size)
        {
            this.id = id ?? "";
            this.subject = subject ?? "";
            this.date = date ?? "";
            this.from = from ?? "";
            this.flags = flags ?? "";
            this.size = size;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
