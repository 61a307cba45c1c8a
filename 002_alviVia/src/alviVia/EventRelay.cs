/*
 * Passes each event callback from the base class on to the owner when the owner is an eux, and
 * drops it otherwise. The constructor picks the target once. Each override then checks it for null
 * and forwards its arguments unchanged to a differently named method.
 */
using System;

namespace alviVia {
    internal sealed class EventRelay : euK {

        public EventRelay(object owner, object source) : base(owner, source, null) {
            // Clearing t first means an owner of any other type leaves the relay with no target.
            t = null;
            if (owner is eux) {
                t = (eux)owner;
            }
        }

        public override void Km(int code, String text) {
            if (t != null) t.Ke(code, text);
        }

        public override void WO(string name, int level, string value) {
            if (t != null) t.Wm(name, level, value);
        }

        public override void KT(int code, String text) {
            if (t != null) t.Kl(code, text);
        }

        public override void FireError(int code, String description) {
            if (t != null) t.KN(code, description);
        }

        public override void Wv(int code, string first, string second) {
            if (t != null) t.WT(code, first, second);
        }

        public override void Ub(long count) {
            if (t != null) t.Uc(count);
        }

        public override void UA(long count) {
            if (t != null) t.vZ(count);
        }

        /// <summary>
        /// The receiver gets the caller's own array, not a copy.
        /// </summary>
        public override void AJ(long position, byte[] buffer, int offset, int length) {
            if (t != null) t.Af(position, buffer, offset, length);
        }

        public override void UW(long count) {
            if (t != null) t.Us(count);
        }

        public override void UQ(String message) {
            if (t != null) t.FireSSLStatus(message);
        }

        /// <summary>
        /// Because accept is an array, a value the target writes into it is visible to the caller
        /// afterwards.
        /// </summary>
        public override void cp(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (t != null) t.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
        }
    }
}
