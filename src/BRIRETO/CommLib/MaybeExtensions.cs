/*
 * Combinators over Maybe: each tests HasValue first and calls a supplied delegate only on the
 * branch that applies, so Value is never read on an empty Maybe; MaybeParseDouble and ToValues
 * bridge from strings and from sequences.
 */
using System.Collections.Generic;
using TORLAFEN;

namespace BRIRETO.CommLib
{
    public static class MaybeExtensions
    {
        public static Maybe<U> Map<T, U>( this Maybe<T> item, Func<T, U> whenHasValue )
        {
            // The mapped result is wrapped again, so a mapper that returns null for a reference
            // type gives an empty Maybe rather than one holding null.
            return !item.HasValue ? Maybe<U>.None : new Maybe<U>( whenHasValue( item.Value ) );
        }

        public static Maybe<U> Bind<T, U>( this Maybe<T> item, Func<T, Maybe<U>> whenHasValue )
        {
            // Unlike Map, the delegate's own Maybe is returned as is, so a delegate returning None
            // gives None instead of a nested Maybe.
            return !item.HasValue ? Maybe<U>.None : whenHasValue( item.Value );
        }

        public static void MaybeExecute<T>( this Maybe<T> item, System.Action<T> whenHasValue )
        {
            if( item.HasValue )
                whenHasValue( item.Value );
        }

        public static T ValueOrDefault<T>( this Maybe<T> maybe, T @default )
        {
            // The default is already evaluated by the caller and only wrapped in a lambda; pass a
            // delegate to the overload below to compute it only when the Maybe is empty.
            return maybe.ValueOrDefault( () => @default );
        }

        public static T ValueOrDefault<T>( this Maybe<T> maybe, Func<T> @default )
        {
            return !maybe.HasValue ? @default() : maybe.Value;
        }

        public static T ValueOrNull<T>(this Maybe<T> maybe) where T : class
        {
            return !maybe.HasValue ? null : maybe.Value;
        }

        public static Maybe<double> MaybeParseDouble( this string value )
        {
            double result;
            // TryParse uses the current culture, so "1.5" can fail where the decimal separator is
            // a comma; a null or unparsable string gives None.
            return double.TryParse( value, out result ) ? result.ToMaybe() : Maybe<double>.None;
        }

        public static void Match<T>( this Maybe<T> maybe, System.Action<T> whenValue, Net4Action whenNoValue )
        {
            // Exactly one of the two actions runs.
            if( maybe.HasValue ) 
                whenValue( maybe.Value );
            else
                whenNoValue();
        }

        public static TResult Match<T, TResult>( this Maybe<T> maybe, Func<T, TResult> whenValue, Func<TResult> whenNoValue )
        {
            return !maybe.HasValue ? whenNoValue() : whenValue( maybe.Value );
        }

        public static IEnumerable<T> ToValues<T>(this IEnumerable<Maybe<T>> maybies)
        {
            // Lazy: the input is walked only as the result is enumerated, and empty entries are
            // skipped, so Some 1, None, Some 3 yields 1 and 3.
            foreach (var maybe in maybies)
            {
                if (maybe.HasValue)
                    yield return maybe.Value;
            }
        }
    }
}
