/*
 * Describes a wrapper method to a Roslyn code generator: it gives a decimal score against a target
 * method symbol, and it emits source text for a method, given that symbol, a backing field name
 * and the semantic model.
 */
namespace InterfaceFillerCodeGen
{
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.CSharp;
    using Microsoft.CodeAnalysis.CSharp.Syntax;
    using Microsoft.CodeAnalysis.Formatting;

    public interface IWrapperMethod
    {
        int Id { get; }

        /// <summary>
        /// WrapperMethodSymbol
        /// </summary>
        IMethodSymbol WrapperMethodSymbol { get; }

        IParameterSymbol[] NextParams { get; }

        WrapperTaskTypeEnum TaskType { get; }

        decimal GetMatchIndex(IMethodSymbol methodSymbol);

        IParameterSymbol[] CallerParams { get; }

        /// <summary>
        /// 生成代码
        /// </summary>
        string GenMethodCode(IMethodSymbol methodSymbol, string backupFieldName, SemanticModel semanticModel);
    }
}
