using System.Linq;
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    /// <summary>
    /// A [Wrapper] method of the shape
    /// TResult Wrapper&lt;..&gt;(TArg1 arg1, .., TArgN argN, Func&lt;TArg1, .., TArgN, TResult&gt; next, caller parameters).
    /// NextParams are the parameters before next; CallerParams are those after it, each marked
    /// with a caller attribute.
    /// </summary>
    public record WrapperMethod(IMethodSymbol WrapperMethodSymbol, IParameterSymbol[] NextParams, IParameterSymbol[] CallerParams)
    {
        /// <summary>
        /// Nothing for any other shape: no Func parameter, Func type arguments out of step with the
        /// parameters before it and the return type (so a void wrapper never fits), or a later
        /// parameter without a caller attribute.
        /// </summary>
        public static Maybe<WrapperMethod> Create(IMethodSymbol wrapperMethodSymbol)
        {
            var parameters = wrapperMethodSymbol.Parameters;
            return parameters.Select((param, index) => (param, index))
                .Where(a => a.param.Type is INamedTypeSymbol { Name: "Func", IsGenericType: true } func &&
                            func.ContainingNamespace.ToDisplayString() == "System")
                .FirstAsMaybe()
                .FmapJ(next =>
                {
                    var nextParams = parameters.Take(next.index).ToArray();
                    var callerParams = parameters.Skip(next.index + 1).ToArray();
                    var funcTypeArguments = ((INamedTypeSymbol)next.param.Type).TypeArguments;
                    return (nextParams.Select(p => p.Type).Append(wrapperMethodSymbol.ReturnType).SequenceEqual(funcTypeArguments, SymbolEqualityComparer.Default) &&
                            callerParams.All(p => p.GetCallerAttribute().Any()))
                        .ToMaybe(new WrapperMethod(wrapperMethodSymbol, nextParams, callerParams));
                });
        }
    }
}
