/*
 * Incremental generator that reacts to attributes named InterfaceFiller. A cheap syntax predicate
 * matches the attribute by name, and BackupFieldContext.Create turns each match into a context
 * that may be Nothing. The output step then writes one partial-class file for each context that
 * holds a value. Within a file, the generated code of every WrapperMethodToGens entry is
 * concatenated, and Source wraps it in the class's namespace, or leaves it at top level for the
 * global namespace.
 */
using Microsoft.CodeAnalysis;
using System.Linq;

namespace InterfaceFillerCodeGen;

[Generator(LanguageNames.CSharp)]
public class IFSourceGenerator : IIncrementalGenerator
{
    public void Initialize(
        IncrementalGeneratorInitializationContext context)
    {
        var backupAndMethodsToGenerate = context
            .SyntaxProvider.CreateSyntaxProvider(
                static (syn, ct) => syn.IsAttributeNodeByName("InterfaceFiller"),
                static (d, ct) => 
                    BackupFieldContext.Create(d.SemanticModel, d.Node));

        // A Nothing context produces no file; Fmap is called only for its side effect, and its
        // returned string is discarded.
        context.RegisterSourceOutput(backupAndMethodsToGenerate,
            static (context, backupFieldContext) =>
            {
                backupFieldContext.Fmap(ctx =>
                {
                    var methodCodes = ctx.WrapperMethodToGens.Select(m => m.GenCode()).Join("");
                    // Prefixing the namespace keeps hint names distinct for same-named classes in
                    // different namespaces.
                    var fileName = ctx.IsGlobalNamespace ?
                            $"{ctx.ClassName}.g.cs" :
                            $"{ctx.ContainingNamespace}.{ctx.ClassName}.g.cs";

                    context.AddSource(fileName, 
                        Source(methodCodes, ctx.IsGlobalNamespace, ctx.ContainingNamespace, ctx.ClassNameMinimallyQualifiedFormat));
                    return "";
                });
            });
    }

    /// <summary>
    /// The text is emitted as a partial class, so it merges only with a user class that is also
    /// declared partial; the doubled braces are literal braces inside the interpolated verbatim
    /// strings.
    /// </summary>
    internal static string Source(string methodCodes, bool isGlobalNamespace, string containingNamespace, string classNameMinimallyQualifiedFormat)
    {
        var partialClass = @$"
    partial class {classNameMinimallyQualifiedFormat}
    {{
        {methodCodes}
    }}
";
        return isGlobalNamespace
            ? @$"// auto-generated

{partialClass}
"
            : @$"// auto-generated
namespace {containingNamespace}
{{
    {partialClass}
}}";
    }
}
