/*
 * Builds, from an attribute placed on an instance field of a class, the data needed to generate
 * forwarding code for the interface methods the class leaves unimplemented. Create climbs from the
 * attribute syntax to the field and its class, resolves their symbols through the semantic model,
 * and returns Nothing unless every check passes. Each unimplemented method records the backing
 * field's name and a list of wrapper layers, drawn first from the class itself as "this" and then
 * from its fields or properties named by the attribute. GetCustomCallerParamToGen then maps each
 * wrapper's caller parameters onto the interface method's parameters, by name or by index.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using System;
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen
{
    /// <summary>
    /// The namespace flag and name let the template decide whether to emit a namespace block, and
    /// the class name comes in two forms: bare, and minimally qualified, which keeps type
    /// parameters such as Foo&lt;T&gt;.
    /// </summary>
    public record BackupFieldContext(bool IsGlobalNamespace, string ContainingNamespace, string ClassName, string ClassNameMinimallyQualifiedFormat, IEnumerable<WrapperMethodToGen> WrapperMethodToGens)
    {
        public static Maybe<BackupFieldContext> Create(SemanticModel semanticModel, SyntaxNode syntaxNode)
        {
            if (syntaxNode is AttributeSyntax attributeSyntax)
            {
                // The parent chain runs attribute, attribute list, field declaration, class
                // declaration, so only an attribute written directly on a field declared inside a
                // class matches.
                if (attributeSyntax.Parent?.Parent?.Parent is ClassDeclarationSyntax classDeclarationSyntax && attributeSyntax.Parent?.Parent is FieldDeclarationSyntax fieldDeclarationSyntax)
                {
                    // In a multi-variable declaration such as `IFoo a, b;` only the first
                    // variable, here a, is used.
                    var variableDeclarator = fieldDeclarationSyntax.Declaration.Variables.First();
                    if (variableDeclarator != null)
                    {
                        ITypeSymbol? classTypeSymbol = semanticModel.GetDeclaredSymbol(classDeclarationSyntax);
                        if (classTypeSymbol != null)
                        {
                            var symbol = semanticModel.GetDeclaredSymbol(variableDeclarator);
                            // Static fields are rejected, so only instance fields are accepted.
                            if (symbol is IFieldSymbol fieldSymbol && fieldSymbol.IsStatic == false)
                            {
                                // Interfaces holds only the interfaces the class declares
                                // directly, so an interface reached only through a base class or
                                // another interface does not qualify.
                                if (classTypeSymbol.Interfaces.Contains(fieldSymbol.Type, SymbolEqualityComparer.Default))
                                {
                                    // The list pattern requires exactly one
                                    // InterfaceFillerAttribute; zero or two instances fall through
                                    // to Nothing.
                                    if (fieldSymbol.GetAttributeObjects().CastAs<Attribute, InterfaceFillerAttribute>().ToArray() is [var attrib] && attrib != null)
                                    {
                                        var wrapperObjNames = attrib.WrapperNames;
                                        // "this" is placed first, so the class's own wrappers form
                                        // the first layer. The named members follow in GetMembers
                                        // order, not in the order of WrapperNames, and each one
                                        // passes through WrapperMethodProvider.Create.
                                        var wrappersProviders = new[] { new { Type = classTypeSymbol, Name = "this" } }.Concat(
                                                                classTypeSymbol.GetMembers()
                                                                .Where(a => a.Name.IsContainedIn(wrapperObjNames) && a.CanBeReferencedByName && (a is IFieldSymbol || a is IPropertySymbol))
                                                                .Select(a => a switch
                                                                {
                                                                    IPropertySymbol property => new { property.Type, property.Name },
                                                                    IFieldSymbol field => new { field.Type, field.Name },
                                                                    _ => throw new ShouldNotBeHereException(),
                                                                })).SelectReduceMaybe(a => WrapperMethodProvider.Create(a.Type, a.Name));

                                        // Methods that FindImplementationForInterfaceMember
                                        // already resolves in the class are skipped, so
                                        // hand-written members are never generated again. For each
                                        // remaining method, every provider adds at most one layer,
                                        // built from the first of its best-matching wrappers; a
                                        // provider with no match adds none.
                                        return Maybe<BackupFieldContext>.Create(new BackupFieldContext(
                                                    IsGlobalNamespace: classTypeSymbol.ContainingNamespace.IsGlobalNamespace,
                                                    ContainingNamespace: classTypeSymbol.ContainingNamespace.ToString(),
                                                    ClassName: classTypeSymbol.Name,
                                                    ClassNameMinimallyQualifiedFormat: classTypeSymbol.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat).Trim(),
                                                    WrapperMethodToGens: fieldSymbol.Type.GetIMethodSymbols()
                                                                .Where(m => classTypeSymbol.FindImplementationForInterfaceMember(m) == null)
                                                                .Select(method =>
                                                                new WrapperMethodToGen(
                                                                        MethodName: method.Name,
                                                                        MethodReturnType: method.ReturnType.ToDisplayString(),
                                                                        method.GetNormalTaskTypeEnum(),
                                                                        MethodParamNames: method.Parameters.Select(a => a.Name),
                                                                        MethodParamsTypeAndNameJoinComma: method.ParamsTypeAndNameJoinComma(),
                                                                        BackupFieldName: fieldSymbol.Name,
                                                                        WrapperLayerToGens: wrappersProviders.SelectReduceMaybe(wrappersProvider =>
                                                                        wrappersProvider.GetBestMatchWrappers(method)
                                                                        .FirstAsMaybe()
                                                                        .Fmap(wrapperMethod => new WrapperLayerToGen(wrappersProvider.WrapperObjName,
                                                                                                                     wrapperMethod.WrapperMethodSymbol.Name,
                                                                                                                     wrapperMethod.NextParams.Select(p => p.Name),
                                                                                                                     GetCustomCallerParamToGen(method, wrapperMethod, semanticModel),
                                                                                                                     method.GetNormalTaskTypeEnum(),
                                                                                                                     method.Parameters.Select(a => a.Name),
                                                                                                                     method.ParamsTypeAndNameJoinComma())))))));
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Any failed check lands here, so the attribute is skipped without an error.
            return Maybe<BackupFieldContext>.Nothing();
        }
        /// <summary>
        /// Each caller parameter is resolved first through CallerParamByName and then through
        /// CallerParamByIndex, and the first result found is kept. For the index form, Value 1 with
        /// FromEnd true on a method with three parameters gives offset 2, the last parameter. An
        /// out-of-range result, such as Value 5 with three parameters, throws inside the lambda
        /// given to TryCreate rather than being range-checked here.
        /// </summary>
        internal static IEnumerable<CustomCallerParamToGen> GetCustomCallerParamToGen(IMethodSymbol methodSymbol, WrapperMethod wrapperMethod, SemanticModel semanticModel) =>
                wrapperMethod.CallerParams.SelectReduceMaybe(callerParam => new[] {
                                                                callerParam.GetTargetParam<CallerParamByNameAttribute>(attObj => methodSymbol.Parameters.Where(a => a.Name == attObj.ParamName).FirstAsMaybe()),
                                                                callerParam.GetTargetParam<CallerParamByIndexAttribute>(attObj => Maybe<IParameterSymbol>.TryCreate(() => methodSymbol.Parameters[new Index(attObj.Value, attObj.FromEnd).GetOffset(methodSymbol.Parameters.Length)]))
                                                            }.ReduceFirstAsMaybe().FmapJ(targetParam =>
                                                            {
                                                                // Conversion.Exists is true for any conversion,
                                                                // implicit or explicit, from the interface
                                                                // parameter's type to the caller parameter's type.
                                                                // Thus int to long is accepted, while string to int
                                                                // is not.
                                                                if (semanticModel.Compilation.ClassifyCommonConversion(targetParam.Type, callerParam.Type).Exists)
                                                                {
                                                                    // The caller parameter's type is kept as display
                                                                    // text, and the matched interface parameter's name
                                                                    // is the argument that generated code passes to that
                                                                    // caller parameter.
                                                                    return Maybe<CustomCallerParamToGen>.Create(new(CallerParamName: callerParam.Name,
                                                                                                                    CallerParamType: callerParam.Type.ToDisplayString(),
                                                                                                                    ParamName: targetParam.Name));
                                                                }
                                                                else
                                                                {
                                                                    // A type mismatch drops only this caller parameter;
                                                                    // the rest of the wrapper layer is still produced.
                                                                    return Maybe<CustomCallerParamToGen>.Nothing();
                                                                }
                                                            }));
    }
}
