/*
 * Generates code for sample sources through Harness, runs their Program.Run and checks the
 * returned string, and in one case the generated text as well. The samples cover plain forwarding
 * inside a namespace and in the global one, and the choice among a class's own wrappers. They also
 * cover wrapper objects nesting around the own layer and caller parameters receiving the method's
 * arguments. Two samples are shared with AnalyzerTests as code that must raise no diagnostic.
 */
using Xunit;

namespace InterfaceFillerCodeGen.Tests;

public class GeneratorTests
{
    /// <summary>
    /// Filled writes Name by hand, so only Add, Ping and Echo are left to fill, and GlobalFilled
    /// checks a class outside any namespace. Ping's log lets the test see that the Task ran through
    /// to Calc.
    /// </summary>
    const string ForwardingSource = """
        namespace Shop
        {
            public interface ICalc
            {
                int Add(int a, int b);
                Task Ping(List<string> log);
                Task<string> Echo(string s);
                string Name();
            }

            public class Calc : ICalc
            {
                public int Add(int a, int b) => a + b;
                public async Task Ping(List<string> log) { await Task.Yield(); log.Add("ping"); }
                public async Task<string> Echo(string s) { await Task.Yield(); return s + s; }
                public string Name() => "calc";
            }

            public partial class Filled : ICalc
            {
                [InterfaceFiller] private readonly ICalc calc = new Calc();
                public string Name() => "by hand";
            }
        }

        public interface IOne { int One(); }
        public class First : IOne { public int One() => 1; }
        public partial class GlobalFilled : IOne { [InterfaceFiller] IOne one = new First(); }

        public static class Program
        {
            public static string Run()
            {
                Shop.ICalc filled = new Shop.Filled();
                var log = new List<string>();
                filled.Ping(log).Wait();
                return $"{filled.Add(2, 3)} {log[0]} {filled.Echo("ab").Result} {filled.Name()} {new GlobalFilled().One()}";
            }
        }
        """;

    [Fact]
    public void Forwarding_fills_each_unimplemented_method_in_any_namespace()
    {
        // In the expected string, 5 is Add(2, 3), ping comes from the log, abab comes from Echo,
        // "by hand" from the written Name, and 1 from GlobalFilled.
        Assert.Equal("5 ping abab by hand 1", Harness.Run(ForwardingSource));
        var generated = Harness.Generate(ForwardingSource).Generated;
        Assert.Contains("namespace Shop", generated);
        // The signature is expected to be async, with the fully qualified Task name.
        Assert.Contains("public async System.Threading.Tasks.Task Ping(", generated);
        // Echo's body is expected to await f1 with its own argument.
        Assert.Contains("return await f1(s);", generated);
        // No Name appears at all, so a method the class already has is left out.
        Assert.DoesNotContain("Name(", generated);
    }

    [Fact]
    public void Own_wrappers_are_chosen_by_params_then_return_type_then_caller_params()
    {
        // Reset's void return fits no wrapper here, so it logs only reset. Count(1) matches ByN
        // through n, which outranks Exact, and Other's m is no parameter of Count; ByN passes 2,
        // so Count gives 2. Plain's int fits Exact more closely than T, and Items'
        // IEnumerable<int> fits Seq more closely than T. Text's string leaves Any and Named, and
        // Named's caller parameter wins. Array's int[] fits no wrapper, so nothing is logged for
        // it.
        var result = Harness.Run("""
            public interface IS
            {
                int Count(int n);
                int Plain(string s);
                IEnumerable<int> Items();
                string Text(int n);
                int[] Array();
                void Reset(List<string> log);
            }

            public class Impl : IS
            {
                public int Count(int n) => n;
                public int Plain(string s) => s.Length;
                public IEnumerable<int> Items() => new[] { 7 };
                public string Text(int n) => "t" + n;
                public int[] Array() => new[] { 9 };
                public void Reset(List<string> log) => log.Add("reset");
            }

            public partial class W : IS
            {
                [InterfaceFiller] private IS s = new Impl();
                public static List<string> Log = new();

                [Wrapper] T Any<T>(Func<T> next) { Log.Add("Any"); return next(); }
                [Wrapper] T Named<T>(Func<T> next, [CallerMemberName] string m = "") { Log.Add("Named"); return next(); }
                [Wrapper] int Exact(Func<int> next) { Log.Add("Exact"); return next(); }
                [Wrapper] int ByN(int n, Func<int, int> next) { Log.Add("ByN"); return next(n + 1); }
                [Wrapper] IEnumerable<T> Seq<T>(Func<IEnumerable<T>> next) { Log.Add("Seq"); return next(); }
                [Wrapper] int Other(int m, Func<int, int> next) { Log.Add("Other"); return next(m); }
            }

            public static class Program
            {
                public static string Run()
                {
                    IS w = new W();
                    w.Reset(W.Log);
                    var values = $"{w.Count(1)} {w.Plain("abc")} {string.Join("", w.Items())} {w.Text(4)} {w.Array()[0]}";
                    return values + " | " + string.Join(" ", W.Log);
                }
            }
            """);
        Assert.Equal("2 3 7 t4 9 | reset ByN Exact Seq Named", result);
    }

    [Fact]
    public void Wrapper_objects_add_public_layers_around_the_class_own_layer()
    {
        // The names in InterfaceFiller go from outside in: b, then a, then the class's own Own,
        // then the target. A's private Better would fit int more closely than Wrap's T, but a
        // wrapper object offers only public wrappers. b shows that a property works as well as a
        // field.
        Assert.Equal("B A this target", Harness.Run(WrapperObjectsSource));
    }

    internal const string WrapperObjectsSource = """
        public interface IT { int Get(); }
        public class Target : IT { public int Get() { Layered.Log.Add("target"); return 1; } }

        public class A
        {
            [Wrapper] public T Wrap<T>(Func<T> next) { Layered.Log.Add("A"); return next(); }
            [Wrapper] private int Better(Func<int> next) { Layered.Log.Add("A private"); return next(); }
        }

        public class B
        {
            [Wrapper] public T Wrap<T>(Func<T> next) { Layered.Log.Add("B"); return next(); }
        }

        public partial class Layered : IT
        {
            public static List<string> Log = new();
            [InterfaceFiller(nameof(b), nameof(a))] private IT target = new Target();
            private A a = new();
            private B b { get; } = new();

            [Wrapper] T Own<T>(Func<T> next) { Log.Add("this"); return next(); }
        }

        public static class Program
        {
            public static string Run()
            {
                ((IT)new Layered()).Get();
                return string.Join(" ", Layered.Log);
            }
        }
        """;

    [Fact]
    public void Caller_params_take_the_method_arguments_that_convert_and_keep_defaults_otherwise()
    {
        // For Describe(3, "bob", 2.5), byName gets bob, and last is expected to get 2.5. first
        // takes index 0, the int 3, which converts to long. No parameter is called missing, so its
        // default stays. count's int does not convert to string, so noConv keeps "kept". Index 5
        // is past the three arguments, so far stays -1. next() returns Impl's "3 bob 2.5".
        Assert.Equal("Describe name=bob last=2.5 first=3 missing=default noConv=kept far=-1 | 3 bob 2.5",
            Harness.Run(CallerParamsSource));
    }

    internal const string CallerParamsSource = """
        public interface ID { string Describe(int count, string name, double last); }
        public class Impl : ID { public string Describe(int count, string name, double last) => $"{count} {name} {last}"; }

        public partial class Described : ID
        {
            [InterfaceFiller] private ID inner = new Impl();

            [Wrapper]
            string Info(Func<string> next,
                        [CallerParamByName("name")] string byName = "none",
                        [CallerParamByIndex(1, true)] object last = null,
                        [CallerParamByIndex(0)] long first = -1,
                        [CallerParamByName("missing")] string missing = "default",
                        [CallerParamByName("count")] string noConv = "kept",
                        [CallerParamByIndex(5)] int far = -1,
                        [CallerMemberName] string member = "")
                => $"{member} name={byName} last={last} first={first} missing={missing} noConv={noConv} far={far} | {next()}";
        }

        public static class Program
        {
            public static string Run() => ((ID)new Described()).Describe(3, "bob", 2.5);
        }
        """;
}
