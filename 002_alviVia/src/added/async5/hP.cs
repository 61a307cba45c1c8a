using System;

namespace alviVia
{
    /// <summary>
    /// The async engine's firewall settings (twin of the sync etK): the object the async components and their
    /// sockets pass around (DK/tE), and that a data connection takes a copy of. Its callers only create and
    /// copy it so far.
    /// </summary>
    internal sealed class hP : ICloneable
    {
        public hP()
        {
        }

        /// <summary>A copy for another connection, so a change to one does not reach the other.</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
