using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using InterfaceFillerCodeGen;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Diagnostics;
using Xunit;

namespace InterfaceFillerCodeGen.Tests;

/// <summary>
/// Compiles sample C# against the runtime and the generator's own assembly, where the attributes
/// live, and runs IFSourceGenerator and WrapperAnalyzer over it as the compiler would.
/// </summary>
internal static class Harness
{
    public const string Usings = """
        using System;
        using System.Collections.Generic;
        using System.Runtime.CompilerServices;
        using System.Threading.Tasks;
        using InterfaceFillerCodeGen;

        """;

    static readonly string RuntimeDir = Path.GetDirectoryName(typeof(object).Assembly.Location)!;

    static readonly MetadataReference[] References = ((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")!)
        .Split(Path.PathSeparator)
        .Where(path => Path.GetDirectoryName(path) == RuntimeDir)
        .Append(typeof(InterfaceFillerAttribute).Assembly.Location)
        .Select(path => (MetadataReference)MetadataReference.CreateFromFile(path))
        .ToArray();

    public static CSharpCompilation Compile(string source, params MetadataReference[] libraries) =>
        CSharpCompilation.Create("Sample" + Guid.NewGuid().ToString("N"),
            new[] { CSharpSyntaxTree.ParseText(Usings + source) },
            References.Concat(libraries),
            new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));

    /// <summary>The compilation with the generated files added, and their text.</summary>
    public static (Compilation Output, string Generated) Generate(string source, params MetadataReference[] libraries)
    {
        CSharpGeneratorDriver.Create(new IFSourceGenerator())
            .RunGeneratorsAndUpdateCompilation(Compile(source, libraries), out var output, out _);
        return (output, string.Join("\n", output.SyntaxTrees.Skip(1).Select(t => t.ToString())));
    }

    /// <summary>Generates, emits and loads the sample, then returns what its Program.Run() returns.</summary>
    public static string Run(string source)
    {
        var (output, generated) = Generate(source);
        using var stream = new MemoryStream();
        var result = output.Emit(stream);
        Assert.True(result.Success, string.Join("\n", result.Diagnostics) + "\n" + generated);
        var program = Assembly.Load(stream.ToArray()).GetType("Program")!;
        return (string)program.GetMethod("Run")!.Invoke(null, null)!;
    }

    /// <summary>WrapperAnalyzer's diagnostics on the compilation that holds the generated code.</summary>
    public static ImmutableArray<Diagnostic> Analyze(string source, params MetadataReference[] libraries) =>
        Generate(source, libraries).Output
            .WithAnalyzers(ImmutableArray.Create<DiagnosticAnalyzer>(new WrapperAnalyzer()))
            .GetAnalyzerDiagnosticsAsync().Result;
}
