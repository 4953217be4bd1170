/*
 * Checks which method shapes WrapperMethod.Create accepts, and how ReturnMatchIndex.Create ranks
 * or rejects a wrapper's return type against a method's. Both checks run on symbols of a compiled
 * class C. Describe renders a result as next names|caller names, or as Nothing.
 */
using System.Linq;
using Microsoft.CodeAnalysis;
using Xunit;

namespace InterfaceFillerCodeGen.Tests;

public class RuleTests
{
    /// <summary>
    /// GetMembers also yields the constructor, which the first test filters out by MethodKind.
    /// </summary>
    static IMethodSymbol[] Methods(string source) =>
        Harness.Compile(source).GetTypeByMetadataName("C")!.GetMembers().OfType<IMethodSymbol>().ToArray();

    static string Describe(Maybe<WrapperMethod> wrapper) => wrapper.Match(
        () => "Nothing",
        w => string.Join(",", w.NextParams.Select(p => p.Name)) + "|" + string.Join(",", w.CallerParams.Select(p => p.Name)));

    [Fact]
    public void WrapperMethod_Create_accepts_only_the_next_func_shape()
    {
        var shapes = Methods("""
            public class C
            {
                T Bare<T>(Func<T> next) => next();
                int Full(int a, string b, Func<int, string, int> next, [CallerMemberName] string m = "", [CallerParamByIndex(0)] int i = 0) => 0;
                void NoFunc(Action next) { }
                void Void(Func<int> next) { }
                int OutOfStep(string s, Func<int, int> next) => 0;
                int WrongReturn(Func<string> next) => 0;
                T Uncalled<T>(Func<T> next, int extra = 0) => next();
            }
            """).Where(m => m.MethodKind == MethodKind.Ordinary)
            .ToDictionary(m => m.Name, m => Describe(WrapperMethod.Create(m)));

        // Bare has no parameters on either side of next, so both lists are empty.
        Assert.Equal("|", shapes["Bare"]);
        Assert.Equal("a,b|m,i", shapes["Full"]);
        // NoFunc has no Func, Void's void return is not the Func's int, and OutOfStep's string is
        // not the Func's int. WrongReturn returns int for a Func of string. Uncalled's extra
        // follows next without a caller attribute.
        Assert.All(new[] { "NoFunc", "Void", "OutOfStep", "WrongReturn", "Uncalled" },
            name => Assert.Equal("Nothing", shapes[name]));
    }

    [Fact]
    public void ReturnMatchIndex_ranks_closer_return_types_higher_and_rejects_misfits()
    {
        var types = Methods("""
            public class C
            {
                int Int() => 0;
                T T<T>() => default;
                int[] Array() => null;
                IEnumerable<int> Ints() => null;
                IEnumerable<T> Seq<T>() => null;
                List<int> List() => null;
                Dictionary<int, int> IntToInt() => null;
                Dictionary<int, string> IntToString() => null;
                Dictionary<T, T> Same<T>() => null;
                Dictionary<T, U> Pair<T, U>() => null;
            }
            """).ToDictionary(m => m.Name, m => (ITypeSymbol)m.ReturnType);

        ReturnMatchIndex Index(string source, string destination) =>
            ReturnMatchIndex.Create(types[source], types[destination]).Match(() => null!, index => index);

        Assert.True(Index("Int", "Int").CompareTo(Index("Int", "T")) > 0);
        Assert.True(Index("Ints", "Seq").CompareTo(Index("Ints", "T")) > 0);
        // Dictionary<T, T> binds T to int for both arguments and ranks above two separate
        // parameters.
        Assert.True(Index("IntToInt", "Same").CompareTo(Index("IntToInt", "Pair")) > 0);

        // List<int> does not fit IEnumerable<T> although it implements it, Dictionary<int, string>
        // cannot bind T to two types, and int[] does not fit a bare T.
        Assert.Null(Index("List", "Seq"));
        Assert.Null(Index("IntToString", "Same"));
        Assert.Null(Index("Array", "T"));
    }
}
