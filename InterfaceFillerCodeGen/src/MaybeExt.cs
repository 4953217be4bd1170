/*
 * Combinators over Maybe<T>, all written in terms of Match: mapping and flattening with Fmap,
 * FmapJ and Join, unwrapping with a default, and bridges to IEnumerable. The bridge treats a value
 * as a one-element sequence and Nothing as an empty one. The sequence helpers build on that
 * bridge, so SelectReduceMaybe maps each item and silently drops the Nothings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace InterfaceFillerCodeGen;

public static class MaybeExt
{
    public static Maybe<T> Join<T>(
        this Maybe<Maybe<T>> m) =>
        m.Match(
            Maybe<T>.Nothing,
            v => v);

    public static Maybe<TNext> Fmap<T, TNext>(
        this Maybe<T> a,
        Func<T, TNext> fmap)
            => a.Match(
            Maybe<TNext>.Nothing,
            v => Maybe<TNext>.Create(fmap(v)));

    /// <summary>
    /// Wraps the result once more and flattens it with Join, so a Nothing returned by fmap stays
    /// Nothing instead of becoming a value that holds Nothing.
    /// </summary>
    public static Maybe<TNext> FmapJ<T, TNext>(
        this Maybe<T> a,
        Func<T, Maybe<TNext>> fmap)
            => a.Match(
            Maybe<TNext>.Nothing,
            v => Maybe<Maybe<TNext>>.Create(fmap(v)).Join());

    public static T DefaultIfNothing<T>(
        this Maybe<T> maybe,
        T defaultValue) =>
        maybe.Match(
            () => defaultValue,
            a => a);

    public static IEnumerable<T> ToIEnumerable<T>(
        this Maybe<T> a) =>
        a.Match(
            () => Enumerable.Empty<T>(),
            v => new T[] { v });

    public static bool IsNothing<T>(
        this Maybe<T> a) =>
        !a.HasValue();

    /// <summary>
    /// Goes through ToIEnumerable, so a Maybe holding null still counts as having a value.
    /// </summary>
    public static bool HasValue<T>(
        this Maybe<T> a) =>
        a.ToIEnumerable().Any();

    /// <summary>
    /// Gives a value even when the first element is null; only an empty sequence gives Nothing.
    /// </summary>
    public static Maybe<T> FirstAsMaybe<T>(
        this IEnumerable<T> l) =>
        l.Any() ? Maybe<T>.Create(l.First())
            : Maybe<T>.Nothing();

    public static Maybe<T> ReduceFirstAsMaybe<T>(
        this IEnumerable<Maybe<T>> l) =>
        l.ReduceMaybe().FirstAsMaybe();

    public static IEnumerable<T> ReduceMaybe<T>(
        this IEnumerable<Maybe<T>> l) =>
        l.SelectMany(a => a.ToIEnumerable());

    /// <summary>
    /// Drops Nothings from the source first, then applies the selector and drops the Nothings it
    /// returns.
    /// </summary>
    public static IEnumerable<TResult> SelectReduceMaybe<TSource, TResult>(
        this IEnumerable<Maybe<TSource>> source,
        Func<TSource, Maybe<TResult>> selector) =>
        source.ReduceMaybe().Select(selector).ReduceMaybe();

    public static IEnumerable<TResult> SelectReduceMaybe<TSource, TResult>(
        this IEnumerable<TSource> source,
        Func<TSource, Maybe<TResult>> selector) =>
        source.Select(selector).ReduceMaybe();

    public static IEnumerable<TResult> SelectReduceMaybe<TSource, TResult>(
        this IEnumerable<TSource> source,
        Func<TSource, int, Maybe<TResult>> selector) =>
        source.Select(selector).ReduceMaybe();

    public static Maybe<T> ToMaybe<T>(this bool isCreate, T v)
    {
        return isCreate ? Maybe<T>.Create(v) : Maybe<T>.Nothing();
    }

    /// <summary>
    /// Has a value only when both inputs do; for example, Create(2).Join(Create(3), (a, b) =&gt; a
    /// + b) gives Create(5), while either Nothing gives Nothing.
    /// </summary>
    public static Maybe<T3> Join<T1, T2, T3>(
        this Maybe<T1> maybe1,
        Maybe<T2> maybe2,
        Func<T1, T2, T3> selector)
    {
        Func<T2, T3> selectorWithFirst(T1 m1) =>
            m2 => selector(m1, m2);

        return maybe1.FmapJ(m1 => maybe2.Fmap(selectorWithFirst(m1)));
    }
}
