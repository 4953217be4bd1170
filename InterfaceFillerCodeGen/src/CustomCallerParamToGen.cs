/*
 * Immutable description of one extra named argument passed to a wrapper call.
 */
namespace InterfaceFillerCodeGen
{
    public record CustomCallerParamToGen(string CallerParamName, string CallerParamType, string ParamName);
}
