/*
 * Emits an expression-bodied method with the given method's return type, name and parameter list,
 * forwarding each argument by name to the same-named method on the backing field.
 */
using Microsoft.CodeAnalysis;
using System.Linq;

namespace InterfaceFillerCodeGen.BackupFieldMethodCodeGen
{
    public record DefaultCodeGen(string BackupFieldName) : IBackupFieldFuncCodeGen
    {
        public string GenMethodCode(IMethodSymbol methodSymbol)
        {
            return @$"
public {methodSymbol.ReturnType.ToDisplayString()} {methodSymbol.Name}
    ({methodSymbol.Parameters.Select(a=>a.ToDisplayString() ?? "").JoinComma()})
    => {BackupFieldName}.{methodSymbol.Name}({methodSymbol.Parameters.Select(a => a.Name).JoinComma()});
";
        }
    }
}
