/*
 * Scores how well a source type can fill a destination type that may hold type parameters. Create
 * walks both types in step through CreateCore. CreateCore yields one TypeParamMatchIndex per
 * visited node and binds each destination type parameter to a source type in a dictionary shared
 * by the whole walk. Any Fail entry makes Create return Nothing. Otherwise the entries and the
 * destination's distinct type-parameter count are kept so that candidates can be ranked by
 * CompareTo.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    public class ReturnMatchIndex : IComparable<ReturnMatchIndex>, IEquatable<ReturnMatchIndex>
    {
        IEnumerable<TypeParamMatchIndex> convertIndex;

        public ReturnMatchIndex(IEnumerable<TypeParamMatchIndex> convertIndex, int typeParamCount)
        {
            this.convertIndex = convertIndex;
            this.typeParamCount = typeParamCount;
        }

        public IEnumerable<TypeParamMatchIndex> ConvertIndex => convertIndex;

        int typeParamCount;

        public int TypeParamCount => typeParamCount;

        public static Maybe<ReturnMatchIndex> Create(ITypeSymbol source, ITypeSymbol destination)
        {
            var converts = CreateCore(source, destination, new Dictionary<string, ITypeSymbol>(), 0);
            // An entry counts as Fail only when both its Level and its Rate are -1. Example:
            // Dictionary<int,string> against Dictionary<T,T> binds T to int, then yields Fail at
            // string, so the result is Nothing.
            if (!converts.All(a => a.CompareTo(TypeParamMatchIndex.Fail) != 0))
                return Maybe<ReturnMatchIndex>.Nothing();
            return Maybe<ReturnMatchIndex>.Create(new ReturnMatchIndex(converts, destination.GetNestedTypeParameterNames().Count()));
        }

        public int CompareTo(ReturnMatchIndex? other)
        {
            // Ranks first by more entries, then by more exact (Rate 0) entries, then by fewer
            // destination type parameters, which is why that last test has its operands swapped.
            // Example: List<int> for List<T> gives [(0,1),(1,2)] and outranks an int-for-int
            // match, which has one entry.
            var comparers = new[]
                                {
                                    ConvertIndex.Count().CompareTo(other!.ConvertIndex.Count()),
                                    ConvertIndex.Count(a => a.Rate == 0)
                                        .CompareTo(other!.ConvertIndex.Count(a => a.Rate == 0)),
                                    other!.TypeParamCount.CompareTo(TypeParamCount)
                                };
            return comparers.Where(a => a != 0).FirstOr(0);
        }

        public bool Equals(ReturnMatchIndex? other)
        {
            if (other == null) return false;
            return CompareTo(other) == 0;
        }

        /// <summary>
        /// Uses the same three counts as CompareTo, so instances that Equals treats as equal also
        /// hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return ConvertIndex.Count().GetHashCode() ^ ConvertIndex.Count(a => a.Rate == 0).GetHashCode() ^ TypeParamCount.GetHashCode();
        }

        /// <summary>
        /// Rate 0 is an exact non-generic match, 1 is a shared generic definition and 2 is a
        /// type-parameter binding; level is the nesting depth.
        /// </summary>
        internal static IEnumerable<TypeParamMatchIndex> CreateCore(ITypeSymbol source, ITypeSymbol destination
            , IDictionary<string, ITypeSymbol> foundTypes, int level)
        {
            // A source that contains type parameters, arrays or other types that are not named
            // never matches, and neither does void, which no Func can return.
            if (source.SpecialType == SpecialType.System_Void || !source.GetAllNestedTypes().All(a => a is INamedTypeSymbol))
            {
                yield return TypeParamMatchIndex.Fail;
                yield break;
            }
            if (destination is ITypeParameterSymbol dstType)
            {
                // foundTypes is shared across sibling arguments, so a repeated type parameter must
                // match its first binding, and bindings are made left to right.
                if (foundTypes.ContainsKey(dstType.Name))
                {
                    Debug.Print($"dst:{dstType.Name}");
                    if (source.EqualsDefaultComparer(foundTypes[dstType.Name]))
                    {
                        yield return new TypeParamMatchIndex(level, 2);
                    }
                    else
                    {
                        yield return TypeParamMatchIndex.Fail;
                    }
                }
                else
                {
                    foundTypes.Add(dstType.Name, source);
                    yield return new TypeParamMatchIndex(level, 2);
                }
            }
            else
            {
                var srcNamedType = source as INamedTypeSymbol;
                var dstNamedType = destination as INamedTypeSymbol;
                if (srcNamedType != null && srcNamedType.IsGenericType && dstNamedType != null && dstNamedType.IsGenericType)
                {
                    // Compares the unbound definitions, so List<int> and List<T> both read as
                    // List<T> and match.
                    if (srcNamedType.OriginalDefinition.ToDisplayString() ==
                        dstNamedType.OriginalDefinition.ToDisplayString())
                    {
                        yield return new TypeParamMatchIndex(level, 1);
                        foreach (var output in srcNamedType.TypeArguments.Zip(dstNamedType.TypeArguments,
                                     (s, d) => CreateCore(s, d, foundTypes, level + 1)).Flat())
                        {
                            yield return output;
                        }
                    }
                    else
                    {
                        yield return TypeParamMatchIndex.Fail;
                    }
                }
                else
                {
                    // Reached when either side is not a generic named type; only plain equality
                    // counts here.
                    if (source.EqualsDefaultComparer(destination))
                    {
                        yield return new TypeParamMatchIndex(level, 0);
                    }
                    else
                    {
                        yield return TypeParamMatchIndex.Fail;
                    }
                }
            }
        }
    }
}
