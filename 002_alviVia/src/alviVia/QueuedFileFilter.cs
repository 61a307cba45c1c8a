/*
 * Matches file names ending in ".queued" and ignores the context argument.
 */
using System;

namespace alviVia {
    internal sealed class QueuedFileFilter : Jot {
        public bool cT(Jox context, string fileName) {
            // The ordinal comparison is case-sensitive, so "x.QUEUED" fails; a null name throws.
            return fileName.EndsWith(".queued", System.StringComparison.Ordinal);
        }
    }
}
