/*
 * Roslyn analyzer that checks the declarations the interface-filler generator relies on and
 * reports errors on the offending symbol. Three independent symbol actions run: a parameter with a
 * caller-parameter attribute must have just one such attribute and be optional; a method marked as
 * a wrapper must have a signature WrapperMethod.Create accepts; a field with exactly one
 * InterfaceFillerAttribute must be an instance field typed with an interface its containing type
 * lists, with wrapper names that are unique and each resolve to one field or property whose type
 * has a public wrapper method. Every report goes through Report.
 */
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;
using System.Collections.Immutable;
using System.Linq;

namespace InterfaceFillerCodeGen.BackupFieldMethodCodeGens
{
    [DiagnosticAnalyzer(LanguageNames.CSharp)]
    public class WrapperWithArgumentAnalyzer : DiagnosticAnalyzer
    {
        /// <summary>
        /// Raised when a method carries the wrapper attribute but its signature is rejected; {0} is
        /// the method name, and the description gives the accepted shape.
        /// </summary>
        static readonly DiagnosticDescriptor WrapperWithArgumentDeclareInvalid =
            new DiagnosticDescriptor("IFI1001",
                                     "WrapperWithArgument function is invalid",
                                     "WrapperWithArgument function {0} is invalid",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:
@"Should be: TResult Wrapper<TArg1,..,TArgN,TResult>(TArg1 arg1,.., TArgN argN, Func<TArg1,..,TArgN,TResult> next).");
        static readonly DiagnosticDescriptor WrapperWithArgumentMultipleMatch =
            new DiagnosticDescriptor("IFI1002",
                                     "WrapperWithArgument functions mutiple match",
                                     "WrapperWithArgument functions mutiple match: {0}",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:
@"WrapperWithArgument functions mutiple match.");
        static readonly DiagnosticDescriptor Info =
            new DiagnosticDescriptor("IFI1003",
                                     "title",
                                     "messageFormat: {0}",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Info,
                                     isEnabledByDefault: true,
                                     description:
@"description.");

        /// <summary>
        /// Raised for a parameter that has a caller-parameter attribute but is not optional.
        /// </summary>
        static readonly DiagnosticDescriptor CallerInvalid =
            new DiagnosticDescriptor("IFI1004",
                                     "CallerParameter attribute is required default value.",
                                     "CallerParameter attribute is required default value.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised when one parameter carries more than one caller-parameter attribute.
        /// </summary>
        static readonly DiagnosticDescriptor CallerMultiple =
            new DiagnosticDescriptor("IFI1005",
                                     "CallerParameter attribute is too many for param.",
                                     "CallerParameter attribute is too many for param.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised when the filler field's type is not among the interfaces the containing type
        /// itself lists.
        /// </summary>
        static readonly DiagnosticDescriptor InterfaceFillerFieldHasDifferentInterface =
            new DiagnosticDescriptor("IFI1006",
                                     "InterfaceFiller field has different inteface with the class.",
                                     "InterfaceFiller field has different inteface with the class.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised for a static filler field.
        /// </summary>
        static readonly DiagnosticDescriptor InterfaceFillerFieldCannotBeStatic =
            new DiagnosticDescriptor("IFI1007",
                                     "InterfaceFiller field can not be static.",
                                     "InterfaceFiller field can not be static.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised once per wrapper name that does not resolve to exactly one nameable field or
        /// property of the containing type; {0} is that name.
        /// </summary>
        static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectNameIsInvalid =
            new DiagnosticDescriptor("IFI1008",
                                     "InterfaceFiller object param is invalid.",
                                     "InterfaceFiller object param {0} is invalid.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised when a wrapper name resolves, but the member's type has no public method accepted
        /// as a wrapper.
        /// </summary>
        static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectHasNoWrapperMethod =
            new DiagnosticDescriptor("IFI1009",
                                     "InterfaceFiller Wrapper Object Has No WrapperMethod.",
                                     "InterfaceFiller Wrapper Object {0} Has No WrapperMethod.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");
        /// <summary>
        /// Raised once per field, however many names repeat in the attribute's wrapper list.
        /// </summary>
        static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectNameIsDuplicated =
            new DiagnosticDescriptor("IFI1010",
                                     "InterfaceFiller has duplicated Wrapper Object name.",
                                     "InterfaceFiller {0} has duplicated Wrapper Object name.",
                                     "IntefaceFiller.Wrapper",
                                     DiagnosticSeverity.Error,
                                     isEnabledByDefault: true,
                                     description:@"");

        /// <summary>
        /// Anchors the diagnostic at the syntax of the symbol's first declaring reference; First
        /// throws if the symbol has no source declaration. Returning Void.Void lets the call be
        /// used where an expression is required.
        /// </summary>
        public Void Report(SymbolAnalysisContext context, ISymbol sym, DiagnosticDescriptor desc, params object[] parameters)
        {
            var location = sym.DeclaringSyntaxReferences.First().GetSyntax().GetLocation();
            var diagnostic = Diagnostic.Create(desc, location, parameters);
            context.ReportDiagnostic(diagnostic);
            return Void.Void;
        }

        /// <summary>
        /// Roslyn rejects a reported diagnostic whose descriptor is not listed here, so any new
        /// descriptor passed to Report must also be added.
        /// </summary>
        public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics => ImmutableArray.Create(
            WrapperWithArgumentDeclareInvalid,
            WrapperWithArgumentMultipleMatch,
            Info,
            CallerInvalid,
            CallerMultiple,
            InterfaceFillerFieldHasDifferentInterface,
            InterfaceFillerFieldCannotBeStatic,
            InterfaceFiller_WrapperObjectNameIsInvalid,
            InterfaceFiller_WrapperObjectHasNoWrapperMethod,
            InterfaceFiller_WrapperObjectNameIsDuplicated);

        public override void Initialize(AnalysisContext context)
        {
            // Runs for every parameter symbol; the two checks are independent, so one parameter
            // can get both errors.
            context.RegisterSymbolAction(ctx =>
            {
                if (ctx.Symbol is IParameterSymbol paramSym)
                {
                    if (paramSym.HasAttribute("InterfaceFillerCodeGen.CallerParamByIndexAttribute") ||
                        paramSym.HasAttribute("InterfaceFillerCodeGen.CallerParamByNameAttribute"))
                    {
                        // More than one caller attribute of either kind on the same parameter is
                        // an error.
                        if (paramSym.GetCallerAttribute().Count() > 1)
                            Report(ctx, paramSym, CallerMultiple);
                        // IsOptional is Roslyn's test for a parameter that callers may omit, as
                        // one with a default value is.
                        if (!paramSym.IsOptional)
                                Report(ctx, paramSym, CallerInvalid);
                    }
                }
            }, SymbolKind.Parameter);

            context.RegisterSymbolAction(ctx =>
            {
                if (ctx.Symbol is IMethodSymbol methodSym)
                {
                    // Create returns Nothing when the signature does not fit; the &&
                    // short-circuits, so Create runs only for attributed methods.
                    if(methodSym.HasWrapperAttribute() && WrapperMethod.Create(methodSym).IsNothing())
                    {
                        Report(ctx, methodSym, WrapperWithArgumentDeclareInvalid, methodSym.Name);
                    }
                }
            }, SymbolKind.Method);

            context.RegisterSymbolAction(ctx =>
            {
                if (ctx.Symbol is IFieldSymbol fieldSym)
                {
                    // Each InterfaceFillerAttribute application is turned into an attribute
                    // instance, and only the instances the conversion produces are kept.
                    var attributeDatas = fieldSym.GetAttributesByName("InterfaceFillerCodeGen.InterfaceFillerAttribute")
                        .SelectReduceMaybe(Ext.CreateObjInstance<InterfaceFillerAttribute>)
                        .ToArray();
                    // Exactly one attribute instance is required; with none or several, the field
                    // gets no checks at all.
                    if(attributeDatas is InterfaceFillerAttribute[] {Length:1} array )
                    {
                        var interfaceFillerAttribute = array[0];

                        if (fieldSym.ContainingType is {} containingType)
                        {
                            // Interfaces holds only the interfaces the type itself lists, not ones
                            // inherited from base types, so a field typed with an inherited
                            // interface is reported.
                            if(!containingType.Interfaces.Contains<ISymbol>(fieldSym.Type, SymbolEqualityComparer.Default))
                            {
                                Report(ctx, fieldSym, InterfaceFillerFieldHasDifferentInterface, fieldSym.Name);
                            }
                            if (fieldSym.IsStatic)
                            {
                                Report(ctx, fieldSym, InterfaceFillerFieldCannotBeStatic, fieldSym.Name);
                            }
                            // The duplicate error is reported once, but the loop below still
                            // checks each occurrence, so a repeated bad name yields its error
                            // twice.
                            if(interfaceFillerAttribute.WrapperNames.ContainsDuplicates())
                            {
                                Report(ctx, fieldSym, InterfaceFiller_WrapperObjectNameIsDuplicated, fieldSym.Name);
                            }
                            foreach(var wrapperName in interfaceFillerAttribute.WrapperNames)
                            {
                                // The list pattern [var typeSym] matches only a single candidate:
                                // no field or property with that name, or more than one, falls to
                                // the invalid-name error. CanBeReferencedByName skips
                                // compiler-generated members such as auto-property backing fields.
                                if(containingType.GetMembers().Where(a => a.Name == wrapperName && a.CanBeReferencedByName && 
                                                a is IFieldSymbol or IPropertySymbol).Select(
                                                a => a switch { 
                                                    IPropertySymbol pSym => pSym.Type,
                                                    IFieldSymbol fSym => fSym.Type,
                                                    _ => throw new ShouldNotBeHereException()
                                                }).ToArray() is [ var typeSym ])
                                {
                                    // Passing true counts only public wrapper methods on the
                                    // member's type.
                                    if(typeSym.GetWrapperMethods(true).IsEmpty())
                                    {
                                        Report(ctx, fieldSym, InterfaceFiller_WrapperObjectHasNoWrapperMethod, wrapperName);
                                    }
                                }
                                else
                                {
                                    Report(ctx, fieldSym, InterfaceFiller_WrapperObjectNameIsInvalid, wrapperName);
                                }
                            }
                        }
                    }
                }
            }, SymbolKind.Field);
        }
    }
}
