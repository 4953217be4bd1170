using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen
{
    public static class WrapperMethodExtensions
    {
        /// <summary>
        /// Lists types in Func type-argument order. For example, (int a, string b) returning bool
        /// gives int, then string, then bool.
        /// </summary>
        public static string ParamsTypeThenReturnTypeJoinComma(this IMethodSymbol methodSymbol)
        {
            return methodSymbol.Parameters.Select(a => a.Type)
                .Append(methodSymbol.ReturnType)
                .JoinComma().Trim();
        }
        /// <summary>
        /// When isPublicRequired is true, only public wrapper methods count. The analyzer passes
        /// true when it checks a wrapper object's type.
        /// </summary>
        public static IEnumerable<WrapperMethod> GetWrapperMethods(this ITypeSymbol typeSymbol,bool isPublicRequired)
        {
            var implementedMethodSymbols = typeSymbol.GetIMethodSymbols();
            return implementedMethodSymbols
                .Where(a => a.HasWrapperAttribute() && (isPublicRequired? a.DeclaredAccessibility == Accessibility.Public : true))
                .SelectReduceMaybe(WrapperMethod.Create);
        }
    }

}
