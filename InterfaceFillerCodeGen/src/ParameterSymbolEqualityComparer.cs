/*
 * Treats two parameter symbols as equal when both their types and their names match.
 */
using System;
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    public class ParameterSymbolEqualityComparer : IEqualityComparer<IParameterSymbol>
    {
        public static readonly ParameterSymbolEqualityComparer Default = new();
        public bool Equals(IParameterSymbol x, IParameterSymbol y) => x.Type.EqualsDefaultComparer(y.Type) && x.Name == y.Name;

        /// <summary>
        /// Hashes only the type's display text, so parameters of the same type with different names
        /// share a bucket, and Equals then tells them apart.
        /// </summary>
        public int GetHashCode(IParameterSymbol obj) => obj.Type.ToDisplayString().GetHashCode();
    }
}
