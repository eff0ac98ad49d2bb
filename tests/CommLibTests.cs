/*
 * xUnit tests for the CommLib container, with lookup by registered type, and for Maybe: wrapping,
 * Map, Bind, Match, defaults, dropping nulls and parsing text to a double.
 */
using System.Collections.Generic;
using BRIRETO.CommLib;
using Xunit;

namespace BackEnd.Tests
{
    public class CommLibTests
    {
        [Fact]
        public void ContainerGivesBackRegisteredObjectsAndNamesAMissingType()
        {
            IContainer container = new Container();
            var list = new List<int>();
            container.Register( list );

            Assert.Same( list, container.Get<List<int>>() );
            // Getting an unregistered type throws, and the message carries the type's full name.
            var e = Assert.Throws<System.InvalidOperationException>( () => container.Get<string>() );
            Assert.Contains( "System.String", e.Message );
        }

        [Fact]
        public void MaybeMapsBindsMatchesAndSkipsEmptyValues()
        {
            var five = 5.ToMaybe();
            // Map wraps the function's result, while Bind takes a function that itself returns a
            // Maybe.
            Assert.Equal( 10, five.Map( x => x * 2 ).Value );
            Assert.Equal( "5", five.Bind( x => x.ToString().ToMaybe() ).Value );
            Assert.False( five.Bind( x => Maybe<string>.None ).HasValue );
            Assert.Equal( 5, five.ValueOrDefault( 7 ) );
            Assert.Equal( 7, Maybe<int>.None.ValueOrDefault( 7 ) );
            Assert.Equal( "none", Maybe<int>.None.Match( x => "value", () => "none" ) );

            var seen = 0;
            var empty = false;
            five.Match( x => { seen = x; }, () => { empty = true; } );
            ((string) null).ToMaybe().Match( x => { seen = -1; }, () => { empty = true; } );
            Assert.Equal( 5, seen );
            Assert.True( empty );

            Assert.False( ((string) null).ToMaybe().HasValue );
            // A Map returning null gives no value either; ToValues keeps the present values in
            // order.
            Assert.False( "a".ToMaybe().Map<string, string>( x => null ).HasValue );
            Assert.Equal( new[] { "a", "b" }, new[] { "a".ToMaybe(), Maybe<string>.None, "b".ToMaybe() }.ToValues() );
        }

        [Fact]
        public void MaybeParseDoubleGivesNoValueForText()
        {
            Assert.Equal( 42d, "42".MaybeParseDouble().Value );
            // Text that isn't a number gives an empty Maybe.
            Assert.False( "abc".MaybeParseDouble().HasValue );
        }
    }
}
