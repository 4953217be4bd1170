/*
 * Extension helpers for the generator: small LINQ and string conveniences, plus Roslyn helpers
 * that recognize attribute syntax by name and rebuild real attribute objects from a symbol's
 * AttributeData. The attribute path runs from GetAttributeObjects to
 * CreateAttributeObjectInstance, which uses GetTypeOf and GetActualConstructorParams to load the
 * attribute type by reflection and call its constructor with the recorded arguments. Any failure
 * becomes Nothing and is dropped. HasAttribute therefore asks only whether at least one instance
 * of the requested type could be built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace InterfaceFillerCodeGen;

public static class Ext
{
    /// <summary>
    /// True only when the string has a non-whitespace character, so null, empty and whitespace-only
    /// strings all give false.
    /// </summary>
    public static bool HasValue(
        this string s)
    {
        return !string.IsNullOrWhiteSpace(s);
    }

    public static string JoinComma(
            this IEnumerable<string> parts)
    {
        return parts.Join(", ");
    }

    /// <summary>
    /// The joined result is trimmed, so whitespace at the ends of the first and last parts is
    /// removed too; for example ["a ", "b "] with ", " gives "a , b".
    /// </summary>
    public static string Join(
        this IEnumerable<string> parts,
        string separator)
    {
        return string.Join(separator, parts).Trim();
    }

    /// <summary>
    /// All stops at the first element that HashSet.Add rejects, so this returns true at the first
    /// repeat under T's default equality; an empty sequence gives false.
    /// </summary>
    public static bool ContainsDuplicates<T>(this
        IEnumerable<T> list)
    {
        var hashSet = new HashSet<T>();
        return !list.All(hashSet.Add);
    }

    public static bool IsEmpty<T>(
        this IEnumerable<T> list)
    {
        return !list.Any();
    }

    public static IEnumerable<T> Flat<T>(
        this IEnumerable<IEnumerable<T>> list)
    {
        return list.SelectMany(a => a);
    }

    /// <summary>
    /// Enumerates the source twice, once for Any and once for First, and returns the fallback for
    /// an empty sequence.
    /// </summary>
    public static TSource FirstOr<TSource>(
        this IEnumerable<TSource> source,
        TSource value)
    {
        return source.Any() ? source.First() : value;
    }

    public static IEnumerable<T> WhereNot<T>(
        this IEnumerable<T> enumerable,
        Func<T, bool> predicate)
    {
        return enumerable.Where(a =>
                !predicate(a));
    }

    public static bool IsContainedIn<TSource>(
        this TSource value, 
        IEnumerable<TSource> source)
    {
        return source.Contains(value);
    }

    /// <summary>
    /// Requires both a name that can be referenced and a WrapperAttribute that can actually be
    /// instantiated through reflection.
    /// </summary>
    public static bool HasWrapperAttribute(this ISymbol methodSymbol)
    {
        return methodSymbol.CanBeReferencedByName && methodSymbol.HasAttribute<WrapperAttribute>();
    }

    public static bool HasAttribute<T>(this ISymbol symbol) where T : Attribute
    {
        return symbol.GetAttributeObj<T>().HasValue();
    }

    /// <summary>
    /// Compares text only, with no symbol binding; for "InterfaceFiller" it accepts
    /// [InterfaceFiller], [InterfaceFillerAttribute] and qualified forms such as
    /// [X.InterfaceFiller] whose last segment is one of these.
    /// </summary>
    public static bool IsAttributeNodeByName(this SyntaxNode syntaxNode, string attributeName)
    {
        return syntaxNode is AttributeSyntax
        {
            Name: SimpleNameSyntax { Identifier.Text: { } name }
        } ? name == attributeName || name == attributeName + "Attribute"
        : syntaxNode is AttributeSyntax
        {
            Name: QualifiedNameSyntax
            {
                Right: SimpleNameSyntax { Identifier.Text: { } longName }
            }
        } && (longName == attributeName || longName == attributeName + "Attribute");
    }
    public static bool EqualsDefaultComparer(this ITypeSymbol a, ITypeSymbol b)
    {
        return SymbolEqualityComparer.Default.Equals(a, b);
    }

    /// <summary>
    /// Compares the original definition's display string, so Task&lt;int&gt; and Task&lt;string&gt;
    /// both map to TaskGeneric. Types that are not named types, such as arrays or type parameters,
    /// map to Other, and so does any other named type, such as ValueTask.
    /// </summary>
    public static NormalTaskTypeEnum GetNormalTaskTypeEnum(this IMethodSymbol methodSymbol)
    {
        var returnType = methodSymbol.ReturnType;
        var returnTypeDisplayString = methodSymbol.ReturnType.OriginalDefinition.ToDisplayString();
        return (returnType is INamedTypeSymbol) ?
            returnTypeDisplayString switch
            {
                "System.Threading.Tasks.Task" => NormalTaskTypeEnum.Task,
                "System.Threading.Tasks.Task<TResult>" => NormalTaskTypeEnum.TaskGeneric,
                _ => NormalTaskTypeEnum.Other
            }
            : NormalTaskTypeEnum.Other;
    }

    public static Maybe<T> GetAttributeObj<T>(this ISymbol symbol)
    {
        return
            symbol.GetAttributeObjects().CastAs<System.Attribute, T>()
            .FirstAsMaybe();
    }

    /// <summary>
    /// The is test keeps only elements that are T1 and drops nulls, so the Cast that follows cannot
    /// fail.
    /// </summary>
    public static IEnumerable<T1> CastAs<T, T1>(this IEnumerable<T> list)
    {
        return list.Where(a => a is T1).Cast<T1>();
    }

    public static IEnumerable<System.Attribute> GetAttributeObjects(this ISymbol symbol)
    {
        // Attributes whose instance cannot be built are left out, so the lookup does not fail as a
        // whole.
        return symbol.GetAttributes().SelectReduceMaybe(a =>
                a.CreateAttributeObjectInstance());
    }
    /// <summary>
    /// Any exception from Activator, including a null type or a wrong constructor argument count or
    /// type, yields Nothing.
    /// </summary>
    public static Maybe<System.Attribute> CreateAttributeObjectInstance(this AttributeData attributeData)
    {
        return Maybe<System.Attribute>.TryCreate(() =>
            (System.Attribute)Activator.CreateInstance(
                attributeData.AttributeClass.GetTypeOf(), 
                attributeData.GetActualConstructorParams().ToArray())
            );
    }
    /// <summary>
    /// Converts Roslyn TypedConstants to runtime values: a non-empty string array becomes string[],
    /// an enum is parsed back from its underlying value, and anything else passes Value through.
    /// Only constructor arguments are read; named arguments are not. An array that is empty or
    /// holds non-strings yields nothing for its position.
    /// </summary>
    public static IEnumerable<object> GetActualConstructorParams(this AttributeData attributeData)
    {
        foreach(var argument in attributeData.ConstructorArguments)
        {
            if(argument.Kind == TypedConstantKind.Array)
            {
                if (argument.Values.Any() && argument.Values.First().Value is string)
                {
                    yield return argument.Values.Select(a => (string)a.Value).ToArray();
                }
            }
            else if(argument.Kind == TypedConstantKind.Enum)
            {
                    yield return Enum.Parse(argument.Type.GetTypeOf(), argument.Value.ToString());
            }
            else
            {
                yield return argument.Value;
            }
        }
    }
    /// <summary>
    /// Builds a name of the form "Type, AssemblyIdentity" and resolves it with Type.GetType, which
    /// returns null when the type cannot be found in the generator's process.
    /// </summary>
    public static Type GetTypeOf(this ITypeSymbol typeSymbol)
    {
        var name = $"{typeSymbol.ToDisplayString()}, {typeSymbol.ContainingAssembly.ToDisplayString()}";
        return Type.GetType(name);
    }
}
