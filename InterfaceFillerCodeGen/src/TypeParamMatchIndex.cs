/*
 * Record pairing a nesting Level with a match Rate. Fail, with both set to -1, marks a mismatch,
 * and ordering compares Level first, then Rate.
 */
using System;

namespace InterfaceFillerCodeGen
{
    public record TypeParamMatchIndex(int Level, int Rate) : IComparable<TypeParamMatchIndex>, IEquatable<TypeParamMatchIndex>
    {
        public static TypeParamMatchIndex Fail = new TypeParamMatchIndex(-1, -1);

        public int CompareTo(TypeParamMatchIndex other)
        {
            if (Level != other.Level)
            {
                return Level.CompareTo(other.Level);
            }
            return this.Rate.CompareTo(other.Rate);
        }
    }
}
