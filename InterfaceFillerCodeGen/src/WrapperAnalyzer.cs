/*
 * Reports compile-time errors for misuse of the InterfaceFiller attributes by registering three
 * independent symbol actions with Roslyn. Parameters that carry a caller-parameter attribute must
 * have exactly one such attribute and a default value, and methods marked as wrappers must be
 * accepted by WrapperMethod.Create. A field marked with InterfaceFillerAttribute is checked
 * against its containing class: its type must be an interface the class declares, it must be an
 * instance field, and each named wrapper object must be a single field or property whose type has
 * public wrapper methods. For each interface method the class leaves to generation, every wrapper
 * provider is then asked for best matches, and any ambiguity is reported. All reporting goes
 * through Report, which places the diagnostic on a symbol's first declaration.
 */
using System.Collections.Immutable;
using System.Linq;
using InterfaceFillerShared;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Diagnostics;

namespace InterfaceFillerCodeGen
{
    /// <summary>
    /// Holds no state beyond its static descriptors; each action reads only its own symbol and, for
    /// fields, the members of the containing type.
    /// </summary>
    [DiagnosticAnalyzer(LanguageNames.CSharp)]
    public class WrapperAnalyzer : DiagnosticAnalyzer
    {
        /// <summary>
        /// Every descriptor below is an error enabled by default in the InterfaceFiller.Wrapper
        /// category; {0} and {1} in a message format are filled from the trailing arguments given
        /// to Report.
        /// </summary>
        private static readonly DiagnosticDescriptor WrapperWithArgumentDeclareInvalid =
               new DiagnosticDescriptor(
                   id: "IFI1001",
                   title: "Wrapper method is invalid",
                   messageFormat: "Wrapper method {0} is invalid",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);

        /// <summary>
        /// {0} receives the interface method name and {1} the wrapper method name, one diagnostic
        /// per competing wrapper.
        /// </summary>
        private static readonly DiagnosticDescriptor WrapperWithArgumentMultipleMatch =
               new DiagnosticDescriptor(
                   id: "IFI1002",
                   title: "Wrapper methods multiple matches",
                   messageFormat: "Wrapper method {0} matches {1}",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);


        /// <summary>
        /// Raised for a caller-parameter attribute on a parameter that is not optional, that is,
        /// one declared without a default value.
        /// </summary>
        private static readonly DiagnosticDescriptor CallerInvalid =
               new DiagnosticDescriptor(
                   id: "IFI1004",
                   title: "CallerParameter attribute requires default value",
                   messageFormat: "CallerParameter attribute {0} requires default value",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);

        /// <summary>
        /// Raised when GetCallerAttribute finds more than one caller attribute on one parameter; it
        /// can appear alongside IFI1004 for the same parameter.
        /// </summary>
        private static readonly DiagnosticDescriptor CallerMultiple =
               new DiagnosticDescriptor(
                   id: "IFI1005",
                   title: "Multiple CallerParameter attributes",
                   messageFormat: "Multiple CallerParameter attributes for {0}",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);



        /// <summary>
        /// Checked against the class's directly declared interfaces only, so an interface inherited
        /// from a base class or through another interface does not count.
        /// </summary>
        private static readonly DiagnosticDescriptor InterfaceFiller_HasDifferentInterface =
               new DiagnosticDescriptor(
                   id: "IFI1006",
                   title: "InterfaceFiller backup field has different interface with the class",
                   messageFormat: "InterfaceFiller backup field {0} has different interface with the class",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor InterfaceFiller_CannotBeStatic =
               new DiagnosticDescriptor(
                   id: "IFI1007",
                   title: "InterfaceFiller backup field can not be static",
                   messageFormat: "InterfaceFiller backup field {0} can not be static",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);

        /// <summary>
        /// Covers both a name that matches no field or property and a name that matches several.
        /// </summary>
        private static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectNameIsInvalid =
               new DiagnosticDescriptor(
                   id: "IFI1008",
                   title: "InterfaceFiller object name is invalid",
                   messageFormat: "InterfaceFiller object name {0} is invalid",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);

        private static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectHasNoWrapperMethod =
               new DiagnosticDescriptor(
                   id: "IFI1009",
                   title: "InterfaceFiller wrapper object has no wrapper method",
                   messageFormat: "InterfaceFiller wrapper object {0} has no wrapper method",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);


        /// <summary>
        /// Reported once per field, however many names repeat.
        /// </summary>
        private static readonly DiagnosticDescriptor InterfaceFiller_WrapperObjectNameIsDuplicated =
               new DiagnosticDescriptor(
                   id: "IFI1010",
                   title: "InterfaceFiller has duplicated wrapper object name.",
                   messageFormat: "InterfaceFiller {0} has duplicated wrapper object name",
                   category: "InterfaceFiller.Wrapper",
                   defaultSeverity: DiagnosticSeverity.Error,
                   isEnabledByDefault: true);




        /// <summary>
        /// Roslyn rejects any diagnostic whose descriptor is not listed here, so a new descriptor
        /// has to be added to this list as well.
        /// </summary>
        public override ImmutableArray<DiagnosticDescriptor> SupportedDiagnostics =>
            ImmutableArray.Create(
                WrapperWithArgumentDeclareInvalid,
                WrapperWithArgumentMultipleMatch,
                CallerInvalid,
                CallerMultiple,
                InterfaceFiller_HasDifferentInterface,
                InterfaceFiller_CannotBeStatic,
                InterfaceFiller_WrapperObjectNameIsInvalid,
                InterfaceFiller_WrapperObjectHasNoWrapperMethod,
                InterfaceFiller_WrapperObjectNameIsDuplicated);

        /// <summary>
        /// Takes the location of the symbol's first declaring syntax, so the symbol must have
        /// source; a partial declaration spread over several places is reported at the first one
        /// only.
        /// </summary>
        public Void Report(SymbolAnalysisContext context, ISymbol sym, DiagnosticDescriptor desc, params object[] parameters)
        {
            var loc = sym.DeclaringSyntaxReferences.First().GetSyntax().GetLocation();
            var diag = Diagnostic.Create(desc, loc, parameters);
            context.ReportDiagnostic(diag);
            return Void.Void;
        }

        /// <summary>
        /// Each registration handles one symbol kind, and its checks do not stop at the first
        /// failure, so one symbol can raise several diagnostics.
        /// </summary>
        public override void Initialize(AnalysisContext context)
        {
            context.RegisterSymbolAction(ctx =>
            {
                if(ctx.Symbol is IParameterSymbol p)
                {
                    // Parameters with neither caller attribute are skipped, so the two checks
                    // below see only annotated parameters.
                    if (p.HasAttribute<CallerParamByIndexAttribute>() || p.HasAttribute<CallerParamByNameAttribute>())
                    {
                        // Both checks run independently: a required parameter with two caller
                        // attributes gets IFI1005 and IFI1004 together.
                        if(p.GetCallerAttribute().Count() > 1)
                        {
                            Report(ctx, p, CallerMultiple, p);
                        }
                        if(!p.IsOptional)
                        {
                            Report(ctx, p, CallerInvalid, p);
                        }
                    }
                }

            }, SymbolKind.Parameter);

            context.RegisterSymbolAction(ctx =>
            {
                if(ctx.Symbol is IMethodSymbol method)
                {
                    // Because of the && order, WrapperMethod.Create is attempted only on methods
                    // that carry the wrapper attribute; an empty result marks the declaration
                    // invalid, reported by method name.
                    if (method.HasWrapperAttribute() && WrapperMethod.Create(method).IsNothing())
                    {
                        Report(ctx, method, WrapperWithArgumentDeclareInvalid, method.Name);
                    }

                }


            }, SymbolKind.Method);

            context.RegisterSymbolAction(ctx =>
            {
                var symbol = ctx.Symbol;
                if (symbol is IFieldSymbol fieldSymbol)
                {

                    var classTypeSymbol = fieldSymbol.ContainingType;
                    if (classTypeSymbol != null)
                    {
                        // Fmap runs the checks only when the field carries
                        // InterfaceFillerAttribute; other fields produce nothing.
                        fieldSymbol.GetAttributeObj<InterfaceFillerAttribute>().Fmap(interfaceFillerAttribute =>
                        {

                            // For class C : IFoo, a field of type IFoo passes, while a field of
                            // type IBar fails even if IFoo extends IBar, since Interfaces lists
                            // only what C names directly.
                            if (!classTypeSymbol.Interfaces.Contains(fieldSymbol.Type, SymbolEqualityComparer.Default))
                            {
                                Report(ctx, fieldSymbol, InterfaceFiller_HasDifferentInterface, fieldSymbol.Name, fieldSymbol);
                            }
                            if (fieldSymbol.IsStatic)
                            {
                                Report(ctx, fieldSymbol, InterfaceFiller_CannotBeStatic, fieldSymbol.Name, fieldSymbol);
                            }

                            // One duplicate check here covers the whole name list; the loop below
                            // still visits a repeated name once per occurrence.
                            if (interfaceFillerAttribute.WrapperNames.ContainsDuplicates())
                            {
                                Report(ctx, fieldSymbol, InterfaceFiller_WrapperObjectNameIsDuplicated, fieldSymbol.Name, fieldSymbol);
                            }

                            foreach (var name in interfaceFillerAttribute.WrapperNames)
                            {
                                // Only fields and properties that can be referenced by name
                                // qualify, so a method or a compiler-generated member with the
                                // same name is ignored.
                                var memberTypes = from sym in classTypeSymbol.GetMembers()
                                                  where sym.Name == name &&
                                                        sym.CanBeReferencedByName &&
                                                        (sym is IFieldSymbol || sym is IPropertySymbol)
                                                  let type = sym switch
                                                  {
                                                      IPropertySymbol p => p.Type,
                                                      IFieldSymbol f => f.Type,
                                                      _ => throw new ShouldNotBeHereException()
                                                  }
                                                  select type;
                                var wrapperObjTypes = memberTypes.ToArray();
                                // Exactly one match is required: for names ["Log"], a class with a
                                // field Log goes on to the wrapper check, while a class with only
                                // a method Log, or nothing named Log, yields zero types and
                                // IFI1008.
                                if (wrapperObjTypes != null && wrapperObjTypes.Length == 1)
                                {
                                    var type = wrapperObjTypes[0];
                                    // Only the public wrapper methods of the member's type count,
                                    // as for a wrapper object in the generator.
                                    var wrapperMethods = type.GetWrapperMethods(true);
                                    if (wrapperMethods.IsEmpty())
                                    {
                                        Report(ctx, fieldSymbol, InterfaceFiller_WrapperObjectHasNoWrapperMethod, name);
                                    }
                                }
                                else
                                {
                                    Report(ctx, fieldSymbol, InterfaceFiller_WrapperObjectNameIsInvalid, name);
                                }
                            }

                            // The class itself comes first under the name "this", followed by each
                            // listed field or property; here a name with no member simply adds
                            // nothing, since the loop above already reported it. Each type and
                            // name pair goes through WrapperMethodProvider.Create via
                            // SelectReduceMaybe.
                            var wrappersProviders =
                                new[] { (type: (ITypeSymbol)classTypeSymbol, name: "this"), }
                                .Concat(from sym in classTypeSymbol.GetMembers()
                                        where sym.Name.IsContainedIn(interfaceFillerAttribute.WrapperNames) &&
                                              sym.CanBeReferencedByName &&
                                              (sym is IFieldSymbol || sym is IPropertySymbol)
                                        select (type: sym switch
                                        {
                                            IPropertySymbol p => p.Type,
                                            IFieldSymbol f => f.Type,
                                            _ => throw new ShouldNotBeHereException()
                                        }, name: sym.Name)
                                ).SelectReduceMaybe(k => WrapperMethodProvider.Create(k.type, k.name));

                            // Only interface methods the generator fills are checked: those the
                            // class does not implement at all, or whose implementation carries
                            // IFCodeGenAttribute.
                            fieldSymbol.Type.GetIMethodSymbols().Where(m =>
                            {
                                var implementation = classTypeSymbol.FindImplementationForInterfaceMember(m);
                                // && binds tighter than ||, so this reads as (implemented and
                                // marked IFCodeGen) or not implemented.
                                return implementation != null && implementation.GetAttributeObj<IFCodeGenAttribute>().HasValue() ||
                                        classTypeSymbol.FindImplementationForInterfaceMember(m) == null;
                            }).Select(method => wrappersProviders.Select(wrappersProvider =>
                            {
                                // More than one best match for the same interface method is
                                // ambiguous, so every matching wrapper gets its own IFI1002 at its
                                // own declaration, or at the field when a referenced assembly
                                // declares it; a single match or none reports nothing here.
                                var wrappers = wrappersProvider.GetBestMatchWrappers(method);
                                if (wrappers.Count() > 1)
                                {
                                    foreach (var wr in wrappers)
                                    {
                                        Report(ctx, wr.WrapperMethodSymbol.DeclaringSyntaxReferences.IsEmpty ? fieldSymbol : wr.WrapperMethodSymbol, WrapperWithArgumentMultipleMatch, method.Name, wr.WrapperMethodSymbol.Name);
                                    }
                                }
                                // The Select calls are lazy, so this constant and the two ToList
                                // calls exist only to force every GetBestMatchWrappers call and
                                // its reports to run; dropping the ToList calls would report
                                // nothing.
                                return 1;
                            }).ToList()).ToList();

                            // Fmap needs a result from its lambda; Void.Void is returned because
                            // the checks act only through reports.
                            return Void.Void;
                        });
                    }
                }
            }, SymbolKind.Field);

        }

    }
}
