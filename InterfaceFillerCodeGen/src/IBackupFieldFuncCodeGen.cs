/*
 * Common contract for generators that turn a method symbol into source text calling through the
 * member named by BackupFieldName.
 */
using Microsoft.CodeAnalysis;

namespace InterfaceFillerCodeGen
{
    public interface IBackupFieldFuncCodeGen
    {
        string BackupFieldName { get; }

        /// <summary>
        /// 最主要的实现函数，通过传入methodSymbol,生成方法代码。
        /// </summary>
        /// <param name="methodSymbol">将被实现的方法符号</param>
        /// <returns>生成的方法代码</returns>
        string GenMethodCode(IMethodSymbol methodSymbol);
    }
}
