using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen
{
    public static class WrapperMethodExtensions
    {
        /// <summary>
        /// Yields every caller-info attribute on the parameter: the four compiler ones plus the two
        /// from this generator. Names are matched by full display string, so an attribute whose
        /// class is unresolved never matches.
        /// </summary>
        public static IEnumerable<AttributeData> GetCallerAttribute(this IParameterSymbol symbol) 
        {
            return symbol.GetAttributes()
                .Where(a =>
                {
                    var fullname = a.AttributeClass?.ToDisplayString();
                    return fullname is "System.Runtime.CompilerServices.CallerMemberNameAttribute" or
                        "System.Runtime.CompilerServices.CallerLineNumberAttribute" or
                        "System.Runtime.CompilerServices.CallerArgumentExpressionAttribute" or
                        "System.Runtime.CompilerServices.CallerFilePathAttribute" or
                        "InterfaceFillerCodeGen.CallerParamByIndexAttribute" or
                        "InterfaceFillerCodeGen.CallerParamByNameAttribute";

                });
        }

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
        public static string ParamsTypeAndNameJoinComma(this IMethodSymbol methodSymbol)
        {
            return methodSymbol.Parameters.JoinComma().Trim();
        }

        public static string ParamsNameJoinComma(this IMethodSymbol methodSymbol)
        {
            return methodSymbol.Parameters.Select(a => a.Name).JoinComma().Trim();
        }

        public static string JoinComma(this IEnumerable<ISymbol> parameters)
        {
            return parameters.Select(a => a.ToDisplayString()??"")
                .JoinComma().Trim();
        }

        /// <summary>
        /// When isPulicRequired is true, only public wrapper methods count. The analyzer passes
        /// true when it checks a wrapper object's type.
        /// </summary>
        public static IEnumerable<WrapperMethod> GetWrapperMethods(this ITypeSymbol typeSymbol,bool isPulicRequired)
        {
            var implementedMethodSymbols = typeSymbol.GetIMethodSymbols();
            return implementedMethodSymbols
                .Where(a => a.HasWrapperAttribute() && (isPulicRequired? a.DeclaredAccessibility == Accessibility.Public : true))
                .SelectReduceMaybe(WrapperMethod.Create);
        }
    }

}
