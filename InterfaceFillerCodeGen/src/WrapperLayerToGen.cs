/*
 * Generates one C# statement that wraps the next function in a call chain. The statement is a
 * local lambda taking the interface method's parameters, which calls a wrapper method on an object
 * and passes it the forwarded values plus a continuation that calls the next function. For
 * Task-returning methods both lambdas become async and awaited.
 */
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen
{
    public record WrapperLayerToGen(
        string ObjectName,
        string WrapperMethodName,
        IEnumerable<string> NextParamNames,
        IEnumerable<CustomCallerParamToGen> CustomCallerParams,
        NormalTaskTypeEnum MethodNormalTaskType,
        IEnumerable<string> MethodParamNames,
        string MethodParamsTypeAndNameJoinComma)
    {
        public string GenInlineWrapper(string funcName, string nextFuncName)
        {
            // Task and Task<T> use the same prefixes, and any other enum value throws.
            var (asyncFuncP, awaitP, awaitF) = MethodNormalTaskType switch
            {
                NormalTaskTypeEnum.Other => ("", "", ""),
                NormalTaskTypeEnum.Task => ("async ", "await ", "await "),
                NormalTaskTypeEnum.TaskGeneric => ("async ", "await ", "await "),
                _ => throw new ShouldNotBeHereException()
            };

            // The arguments run in order: forwarded names, then the continuation, then the named
            // custom arguments cast to their types. The continuation's parameters shadow the outer
            // ones, so the wrapper can supply new values for those names.
            var nextParams = NextParamNames
                .Append($"{asyncFuncP}({Ext.JoinComma(NextParamNames)}) => {awaitF}{nextFuncName}({Ext.JoinComma(MethodParamNames)})")
                .Concat(CustomCallerParams.Select(a => $"{a.CallerParamName}: ({a.CallerParamType}){a.ParamName}"));

            // Example for a non-task method with funcName f2, next f1, object obj, wrapper W,
            // NextParamNames [a] and MethodParamNames [a, b]: var f2 = (int a, string b) =>
            // obj.W(a, (a) => f1(a, b));
            return "            \r\n            var " + funcName + " = " + asyncFuncP + "(" + MethodParamsTypeAndNameJoinComma + ") => "
                   + awaitP + ObjectName + "." + WrapperMethodName + "(" + Ext.JoinComma(nextParams) + ");";
        }
    }
}
