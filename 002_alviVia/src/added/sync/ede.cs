using System;

namespace alviVia
{
    /// <summary>
    /// Root base of the sync engine's value objects: cloning, copying state from a like object,
    /// and the charset a derived object may declare.
    /// </summary>
    internal class ede : ICloneable
    {
        /// <summary>A shallow copy; derived classes override it for deep copies and call it as a fallback.</summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Copies the state held at this level from another object. The root holds no fields of its
        /// own, so each derived TU copies its fields after calling this one.
        /// </summary>
        public void TU(ede other)
        {
            if (other == null) throw new ArgumentNullException("other");
        }

        /// <summary>The charset of the object's text; null where the derived object keeps none.</summary>
        public virtual string Od()
        {
            return null;
        }
    }
}
