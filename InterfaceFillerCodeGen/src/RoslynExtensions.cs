/*
 * Roslyn symbol helpers that filter caller-info attributes, join parameter lists into
 * comma-separated text, read attribute-selected parameters and walk a type together with its
 * nested type arguments. GetAllNestedTypes feeds both GetNestedTypeParameterNames and the source
 * check in ReturnMatchIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    public static class RoslynExtensions
    {
        public static IEnumerable<AttributeData> GetCallerAttribute(this IParameterSymbol symbol)
        {
            return symbol.GetAttributes().Where(a =>
            {
                // An attribute whose AttributeClass is null gives a null name, which only the
                // discard arm matches, so that attribute is dropped.
                return a.AttributeClass?.ToDisplayString() switch
                {
                    "System.Runtime.CompilerServices.CallerMemberNameAttribute" => true,
                    "System.Runtime.CompilerServices.CallerLineNumberAttribute" => true,
                    "System.Runtime.CompilerServices.CallerArgumentExpressionAttribute" => true,
                    "System.Runtime.CompilerServices.CallerFilePathAttribute" => true,
                    "InterfaceFillerCodeGen.CallerParamByIndexAttribute" => true,
                    "InterfaceFillerCodeGen.CallerParamByNameAttribute" => true,
                    _ => false,
                };
            });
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
            // A null display string becomes empty rather than breaking the join.
            return parameters.Select(a => a.ToDisplayString() ?? "").JoinComma().Trim();
        }

        public static Maybe<IParameterSymbol> GetTargetParam<T>(
            this IParameterSymbol callerParam,
            Func<T, Maybe<IParameterSymbol>> selectParamByAttribute)
        {
            return callerParam.GetAttributeObj<T>().FmapJ(selectParamByAttribute);
        }

        public static List<string> GetNestedTypeParameterNames(this ITypeSymbol source)
        {
            // Names are made distinct, so Dictionary<T, List<T>> yields just T and counts as one.
            return source.GetAllNestedTypes().Where(a => a is ITypeParameterSymbol).Select(x => x.Name).Distinct()
                .ToList();
        }

        /// <summary>
        /// Yields in pre-order: the type itself, then each type argument recursively. Only generic
        /// named types are descended into, so an array's element type is never visited. Example:
        /// Dictionary&lt;int, List&lt;T&gt;&gt; yields itself, then int, then List&lt;T&gt;, then
        /// T.
        /// </summary>
        public static IEnumerable<ITypeSymbol> GetAllNestedTypes(this ITypeSymbol source)
        {
            yield return source;
            if (source is INamedTypeSymbol nType)
            {
                if (nType.IsGenericType)
                {
                    foreach (var output in nType.TypeArguments.Select(GetAllNestedTypes).Flat())
                    {
                        yield return output;
                    }
                }
            }
        }

        public static IEnumerable<IMethodSymbol> GetIMethodSymbols(this ITypeSymbol typeSymbol)
        {
            // Takes only the members declared on this type itself, filtered down to methods.
            return typeSymbol.GetMembers().OfType<IMethodSymbol>();
        }
    }
}
