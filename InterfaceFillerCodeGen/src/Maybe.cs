/*
 * Option type that holds either a value or nothing, readable only through Match, on which every
 * helper in MaybeExt builds.
 */
using System;

namespace InterfaceFillerCodeGen;

public class Maybe<T>
{
    private readonly bool _nothing;
    private readonly T _value;
    private Maybe(
        T value,
        bool nothing)
    {
        _value = value;
        _nothing = nothing;
    }

    public static Maybe<T> Create(T t) => new Maybe<T>(t, false);

    public static Maybe<T> Nothing() => new Maybe<T>(default, true);

    /// <summary>
    /// Swallows any exception from create and returns Nothing; a create that returns null still
    /// gives a value.
    /// </summary>
    public static Maybe<T> TryCreate(Func<T> create)
    {
        try
        {
            return Create(create());
        }
        catch (Exception)
        {
            return Nothing();
        }
    }

    public TNext Match<TNext>(
        Func<TNext> nothingFunc,
        Func<T, TNext> valueFunc) =>
        _nothing ? nothingFunc() : valueFunc(_value);
}
