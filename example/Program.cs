/*
 * Counts the repeats of each command-line argument and prints every distinct word with its count,
 * highest first, ties by word; with no arguments it writes a message to standard error and returns
 * 1.
 */
using System.Collections.Generic;
using TORLAFEN;

namespace Example
{
    /// <summary>
    /// Counts the words given as arguments and prints them, most frequent first.
    /// </summary>
    internal static class Program
    {
        private static int Main( string[] args )
        {
            if( args.Length == 0 )
            {
                System.Console.Error.WriteLine( CheckResult.Fail( "Give the words to count as arguments." ).DeclineMessage );
                return 1;
            }

            var occurrences = new SafeDefaultDictionary<string, List<string>>();
            foreach( var word in args )
                occurrences[ word ].Add( word );

            var byCount = OrderedEnumerable.OrderByDescending( occurrences.Keys, word => occurrences[ word ].Count );
            // For the arguments b a b this prints b 2, then a 1.
            foreach( var word in OrderedEnumerable.ThenBy( byCount, word => word ) )
                System.Console.WriteLine( "{0} {1}", word, occurrences[ word ].Count );

            return 0;
        }
    }
}
