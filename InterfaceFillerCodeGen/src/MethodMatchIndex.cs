/*
 * Orders method matches lexicographically by parameter match count, then return index, then caller
 * parameter match.
 */
using System;
using System.Linq;

namespace InterfaceFillerCodeGen;


public record MethodMatchIndex(
    int ParamsMatchCount,
    ReturnMatchIndex ReturnIndex,
    int CallerParamsMatch) : IComparable<MethodMatchIndex>
{
    /// <summary>
    /// The first non-zero comparison decides the result: (2, r, 0) against (2, r, 5) gives -1, and
    /// three equal fields give 0.
    /// </summary>
    public int CompareTo(MethodMatchIndex? other)
    {
        return new[] {
            ParamsMatchCount.CompareTo(other.ParamsMatchCount),
                ReturnIndex.CompareTo(other.ReturnIndex),
                CallerParamsMatch.CompareTo(other.CallerParamsMatch) }
        .Where(a => a != 0)
        .FirstOr(0);
    }
}
