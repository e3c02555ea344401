/*
 * Describes one quick-diff block: its kind, the line range it covers in the modified buffer, the
 * matching range in the original, and the original lines themselves. Equality and hashing look
 * only at Type, ModifiedStart and ModifiedStop. Two markers that differ only in their original
 * range or text therefore compare equal, and a dictionary or set keyed by markers treats them as a
 * single entry.
 */
using System;

namespace PriveLix.VS.Interface
{
    public class Marker
    {
        public readonly MarkerType Type;
        public readonly int ModifiedStart;
        public readonly int ModifiedStop;
        public readonly int OriginalStart;
        public readonly int OriginalStop;
        public readonly LineData[] OriginalText;

        public Marker( MarkerType type, int modifiedStart, int modifiedStop, int originalStart, int originalStop, LineData[] originalText )
        {
            this.Type = type;
            this.ModifiedStart = modifiedStart;
            this.ModifiedStop = modifiedStop;
            this.OriginalStart = originalStart;
            this.OriginalStop = originalStop;
            this.OriginalText = originalText;
        }

        public override int GetHashCode()
        {
            int hash = Type.GetHashCode();
            // The three compared fields are mixed with the multiplier 29. For example, type
            // Changed (hash 1) with ModifiedStart 3 and ModifiedStop 5 gives (29*1+3)*29+5 = 933.
            // Overflow wraps silently in the default unchecked context.
            hash = 29 * hash + ModifiedStart;
            hash = 29 * hash + ModifiedStop;
            return hash;
        }

        public override bool Equals(object obj)
        {
            // This is a reference check, because Marker does not overload ==.
            if (this == obj)
            {
                return true;
            }
            Marker def = obj as Marker;
            if (def == null)
            {
                return false;
            }
            // object.Equals boxes both enum values and compares them by value.
            if (!object.Equals(Type, def.Type))
            {
                return false;
            }
            if (ModifiedStart != def.ModifiedStart)
            {
                return false;
            }
            if (ModifiedStop != def.ModifiedStop)
            {
                return false;
            }
            return true;
        }
    }
}
