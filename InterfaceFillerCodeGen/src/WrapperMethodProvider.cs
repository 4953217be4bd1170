using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    /// <summary>
    /// The wrapper methods reached through one object: "this" for the class itself, otherwise a
    /// field or property named in InterfaceFillerAttribute.
    /// </summary>
    public record WrapperMethodProvider(string WrapperObjName, WrapperMethod[] WrapperMethods)
    {
        /// <summary>
        /// The class's own wrappers may be private; a wrapper object offers only its public ones.
        /// Nothing when the type has no wrapper.
        /// </summary>
        public static Maybe<WrapperMethodProvider> Create(ITypeSymbol type, string name)
        {
            var wrapperMethods = type.GetWrapperMethods(name != "this").ToArray();
            return wrapperMethods.Any().ToMaybe(new WrapperMethodProvider(name, wrapperMethods));
        }

        /// <summary>
        /// A wrapper matches when each of its NextParams stands among the method's parameters with
        /// the same type and name, and its return type can take the method's. All the matches that
        /// rank highest by MethodMatchIndex are returned; more than one is ambiguous.
        /// </summary>
        public IEnumerable<WrapperMethod> GetBestMatchWrappers(IMethodSymbol method)
        {
            var matches = WrapperMethods.SelectReduceMaybe(wrapper =>
                    wrapper.NextParams.All(p => method.Parameters.Contains(p, ParameterSymbolEqualityComparer.Default))
                    .ToMaybe(wrapper)
                    .FmapJ(w => ReturnMatchIndex.Create(method.ReturnType, w.WrapperMethodSymbol.ReturnType))
                    .Fmap(returnIndex => (Wrapper: wrapper, Index: new MethodMatchIndex(wrapper.NextParams.Length, returnIndex, wrapper.CallerParams.Length))))
                .ToArray();
            return matches.Where(a => matches.All(b => a.Index.CompareTo(b.Index) >= 0)).Select(a => a.Wrapper);
        }
    }
}
