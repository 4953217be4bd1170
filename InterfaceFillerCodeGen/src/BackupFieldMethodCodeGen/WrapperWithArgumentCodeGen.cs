/*
 * Generates a method implementation that routes the call through a chain of wrapper methods before
 * reaching the backing field's method. Each WrapperMethodProvider, in order, may emit a local
 * function wrapping the previous caller, and the last name emitted is what the body invokes with
 * the method's own arguments. Task-returning methods get async and await handling.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace InterfaceFillerCodeGen.BackupFieldMethodCodeGen
{
    public class WrapperWithArgumentCodeGen : IBackupFieldFuncCodeGen
    {
        private readonly WrapperMethodProvider[] _wrapperMethodProviders;
        /// <summary>
        /// Yields a generator only when the context has at least one wrapper provider; otherwise
        /// the result is Nothing.
        /// </summary>
        public static Maybe<IBackupFieldFuncCodeGen> Create(BackupFieldContext backupFieldContext)
        {
            return backupFieldContext.WrapperMethodProviders.Any().ToMaybe(
                new WrapperWithArgumentCodeGen(backupFieldContext.BackFieldSymbol.Name,
                backupFieldContext.WrapperMethodProviders));
        }


        private WrapperWithArgumentCodeGen(string backupFieldName, WrapperMethodProvider[] wrapperMethodProviders)
        {
            this.BackupFieldName = backupFieldName;
            _wrapperMethodProviders = wrapperMethodProviders;
        }

        public string BackupFieldName { get; }

        public string GenMethodCode(IMethodSymbol methodSymbol)
        {
            // Task-returning methods are emitted as async. A plain Task is awaited without
            // returning, Task<T> returns the awaited value, void is called without return, and any
            // other return type is returned directly.
            string task, returnT;
                (task, returnT) = methodSymbol.GetNormalTaskTypeEnum() switch
                {
                    NormalTaskTypeEnum.Other => ("", methodSymbol.ReturnsVoid ? "" : "return"),
                    NormalTaskTypeEnum.Task => ("async ", "await"),
                    NormalTaskTypeEnum.TaskGeneric => ("async ", "return await"),
                    _ => throw new ShouldNotBeHereException()
                };
            
            int count = 1;
            // Example with two providers that both emit code: the first gets name f2 and caller
            // this.X.M, the second gets f3 and caller f2, and the body calls f3. count increments
            // even when a provider emits nothing, so names can skip numbers.
            var (nextMethodCodeStr, nextCallerCode) = _wrapperMethodProviders.Aggregate(("", $"this.{BackupFieldName}.{methodSymbol.Name}"), (pre, provider) =>
            {
                var nextCode = provider.GenMethodCode(methodSymbol, $"f{++count}", pre.Item2);
                if(nextCode.HasValue())
                    return (pre.Item1 + nextCode, $"f{count}");
                return pre;
            });
            // If no provider emitted code, the result is an empty string rather than a plain
            // forwarding method.
            return string.IsNullOrWhiteSpace(nextMethodCodeStr) ? "" :
            @$"            
        public {task}{methodSymbol.ReturnType.ToDisplayString()} {methodSymbol.Name}({methodSymbol.ParamsTypeAndNameJoinComma()})
        {{
            {nextMethodCodeStr}
            {returnT} {nextCallerCode}({methodSymbol.ParamsNameJoinComma()});
        }}
            ";
                
            
        }
    }
}
