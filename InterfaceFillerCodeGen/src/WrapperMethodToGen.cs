/*
 * Generates one interface method implementation marked with IFCodeGen. Its body binds the backing
 * field's method as f1, adds each wrapper layer as a new local lambda around the previous one, and
 * then calls the last lambda with the method's arguments. The return and await keywords come from
 * the task kind, which lets the body handle void, plain, Task and Task<T> returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen
{
    public record WrapperMethodToGen(
        string MethodName,
        string MethodReturnType,
        NormalTaskTypeEnum MethodNormalTaskType,
        IEnumerable<string> MethodParamNames,
        string MethodParamsTypeAndNameJoinComma,
        string BackupFieldName,
        IEnumerable<WrapperLayerToGen> WrapperLayerToGens)
    {
        public string GenCode()
        {
            // Task methods await without returning because an async Task body has no value to
            // return; Task<T> returns the awaited value, void calls without return, and other
            // types return the call directly.
            var (asyncR, awaitR) = MethodNormalTaskType switch
            {
                NormalTaskTypeEnum.Other => ("", MethodReturnType == "void" ? "" : "return"),
                NormalTaskTypeEnum.Task => ("async ", "await"),
                NormalTaskTypeEnum.TaskGeneric => ("async ", "return await"),
                _ => throw new ShouldNotBeHereException()
            };

            // The counter numbers the lambdas, and since f1 is already taken, the first layer gets
            // f2.
            int i = 1;
            var (inlinedFuncs, lastBackupFunName) = WrapperLayerToGens.Aggregate(("", "f1"),
                (p, wrapperLayer) =>
                {
                    // Each layer wraps the name produced just before it, so the last layer in the
                    // sequence is the outermost and runs first.
                    var f = wrapperLayer.GenInlineWrapper($"f{++i}", p.Item2);
                    return (p.Item1 + f, $"f{i}");
                });

            // With no layers the method calls f1 directly. With two layers it calls f3, which
            // wraps f2, which wraps f1.
            return $$"""

                     [InterfaceFillerCodeGen.IFCodeGen]
                     public {{asyncR}}{{MethodReturnType}} {{MethodName}}({{MethodParamsTypeAndNameJoinComma}})
                     {
                         var f1 = this.{{BackupFieldName}}.{{MethodName}};
                         {{inlinedFuncs}}
                         {{awaitR}} {{lastBackupFunName}}({{Ext.JoinComma(MethodParamNames)}});
                     }

             """;
        }
    }
}
