/*
 * Declares marker attributes for fields, parameters and methods, each implementing IIFAttribute so
 * that Name returns the attribute's own namespace-qualified type name as a literal.
 */
namespace InterfaceFillerCodeGen
{
    using System;

    public interface IIFAttribute
    {
        /// <summary>
        /// Each implementation below returns a hard-coded string equal to its class's full name,
        /// and that string does not follow a rename of the class or namespace.
        /// </summary>
        string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class InterfaceFillerAttribute : Attribute, IIFAttribute
    {
        /// <summary>
        /// Starts as an empty array, so the parameterless constructor never leaves it null; the
        /// params constructor replaces it with the given array, so [InterfaceFiller("A", "B")]
        /// yields two names.
        /// </summary>
        public string[] WrapperNames { get; } = Array.Empty<string>();

        public string Name => "InterfaceFillerCodeGen.InterfaceFillerAttribute";

        public InterfaceFillerAttribute()
        {
        }

        public InterfaceFillerAttribute(params string[] wrappers) => WrapperNames = wrappers;
    }

    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerParamByNameAttribute : Attribute, IIFAttribute
    {
        public string ParamName { get; }

        public string Name => "InterfaceFillerCodeGen.CallerParamByNameAttribute";

        public CallerParamByNameAttribute(string paramName) => ParamName = paramName;
    }

    /// <summary>
    /// Binds the parameter to the interface method's parameter at Value, counted from the end
    /// when FromEnd is true.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
    public sealed class CallerParamByIndexAttribute : Attribute, IIFAttribute
    {
        public int Value { get; }

        public bool FromEnd { get; }

        public string Name => "InterfaceFillerCodeGen.CallerParamByIndexAttribute";

        /// <summary>
        /// fromEnd is optional, so [CallerParamByIndex(1)] counts from the start with Value 1.
        /// </summary>
        public CallerParamByIndexAttribute(int value, bool fromEnd = false)
        {
            Value = value;
            FromEnd = fromEnd;
        }
    }

    /// <summary>
    /// Written by the generator on every method it generates.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class IFCodeGenAttribute : Attribute, IIFAttribute
    {
        public string Name => "InterfaceFillerCodeGen.IFCodeGenAttribute";
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class WrapperAttribute : Attribute, IIFAttribute
    {
        public string Name => "InterfaceFillerCodeGen.WrapperAttribute";
    }
}
