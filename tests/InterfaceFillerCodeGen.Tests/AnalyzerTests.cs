/*
 * Runs WrapperAnalyzer over code that has already been through the generator. It compares the
 * diagnostics, as id@line pairs, with expected ones placed by a marker text found on the faulty
 * line. Two samples from GeneratorTests serve as code that must raise nothing. A second test puts
 * the wrappers in a separately compiled assembly.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Xunit;

namespace InterfaceFillerCodeGen.Tests;

public class AnalyzerTests
{
    const string FaultySource = """
        public interface IFoo { int Get(int x); }
        public interface IBar { int Other(); }
        public class NoWrappers { public int Value; }

        public partial class Faulty : IFoo
        {
            [InterfaceFiller("missing", nameof(plain), nameof(plain))]
            private IFoo foo;
            private NoWrappers plain = new();

            [Wrapper] private void Bad(Action next) => next();
            [Wrapper] private T Tied1<T>(Func<T> next, [CallerParamByName("x")] int x) => next();
            [Wrapper] private T Tied2<T>(Func<T> next, [CallerParamByIndex(0)][CallerMemberName] string m = "") => next();
        }

        public partial class Misplaced : IFoo
        {
            [InterfaceFiller] private IBar bar;
            [InterfaceFiller] private static IFoo shared;
            public int Get(int x) => x;
        }
        """;

    [Fact]
    public void Each_fault_is_reported_at_its_place_and_a_correct_class_gets_none()
    {
        // Harness puts Usings before the sample when compiling, so lines are counted over the same
        // joined text. At gives the 1-based number of the first line holding the marker.
        var lines = (Harness.Usings + FaultySource).Split('\n');
        string At(string marker) => (Array.FindIndex(lines, l => l.Contains(marker)) + 1).ToString();

        // Distinct folds repeats of one id on one line into a single entry.
        var reported = Harness.Analyze(FaultySource)
            .Select(d => $"{d.Id}@{d.Location.GetLineSpan().StartLinePosition.Line + 1}")
            .Distinct().OrderBy(a => a);

        // Tied1 and Tied2 have the same shape: no next parameters, a T return and one caller
        // parameter, so neither outranks the other. Beyond that, Tied1's caller parameter has no
        // default, and Tied2's carries two caller attributes. The field foo names a member that
        // does not exist, then one without wrappers, and names that one twice.
        var expected = new[]
        {
            ("IFI1001", "Bad("),
            ("IFI1002", "Tied1<"), ("IFI1002", "Tied2<"),
            ("IFI1004", "Tied1<"),
            ("IFI1005", "Tied2<"),
            ("IFI1006", "IBar bar"),
            ("IFI1007", "IFoo shared"),
            ("IFI1008", "IFoo foo"), ("IFI1009", "IFoo foo"), ("IFI1010", "IFoo foo"),
        }.Select(e => $"{e.Item1}@{At(e.Item2)}").OrderBy(a => a);

        Assert.Equal(expected, reported);
        Assert.Empty(Harness.Analyze(GeneratorTests.WrapperObjectsSource));
        Assert.Empty(Harness.Analyze(GeneratorTests.CallerParamsSource));
    }

    [Fact]
    public void Tied_wrappers_of_a_referenced_assembly_are_reported_at_the_field()
    {
        // Emitted to bytes and referenced as metadata, so First and Second reach the analyzer with
        // no source of their own; the expected place is the field that names them.
        var library = Harness.Compile("""
            public class LibraryWrappers
            {
                [Wrapper] public T First<T>(Func<T> next) => next();
                [Wrapper] public T Second<T>(Func<T> next) => next();
            }
            """);
        using var image = new MemoryStream();
        Assert.True(library.Emit(image).Success);

        var reported = Harness.Analyze("""
            public interface IT { int Get(); }
            public partial class UsesLibrary : IT
            {
                [InterfaceFiller(nameof(wrappers))] private IT target;
                private LibraryWrappers wrappers = new();
            }
            """, MetadataReference.CreateFromImage(image.ToArray()));

        Assert.Equal(new[] { "IFI1002 Second@9", "IFI1002 First@9" }.OrderBy(a => a),
            reported.Select(d => $"{d.Id} {d.GetMessage().Split(' ').Last()}@{d.Location.GetLineSpan().StartLinePosition.Line + 1}").OrderBy(a => a));
    }
}
