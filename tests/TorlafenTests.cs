/*
 * xUnit tests for the TORLAFEN helpers, each tracing concrete inputs to expected results:
 * CheckResult chaining, TryInvoke on a form with its own UI thread, hashing, sorting, range maps,
 * dictionaries, bit arrays and a daily scheduler. The scheduler tests run on real time, with tasks
 * due a fraction of a second ahead and bounded waits.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using TORLAFEN;
using Xunit;

namespace BackEnd.Tests
{
    public class TorlafenTests
    {
        [Fact]
        public void CheckResultKeepsTheFirstFailureAndSkipsTheSecondCheck()
        {
            // & keeps the left failure's message; a failure after a success keeps its own,
            // formatted with its arguments.
            Assert.Equal( "first", ( CheckResult.Fail( "first" ) & CheckResult.Fail( "second" ) ).DeclineMessage );
            Assert.Equal( "second 2", ( CheckResult.Success & CheckResult.Fail( "second {0}", 2 ) ).ToString() );

            var computed = false;
            // Func is TORLAFEN's delegate here, as System is not imported; & calls it only when
            // the left result is OK.
            Func<CheckResult> second = () => { computed = true; return CheckResult.Success; };
            Assert.False( ( CheckResult.Fail( "first" ) & second ).IsOK );
            Assert.False( computed );
            Assert.True( ( CheckResult.Success & second ).IsOK );
            Assert.True( computed );
        }

        [Fact]
        public void TryInvokeRunsOnAShownFormAndFailsOnADisposedOne()
        {
            var form = new Form();
            var shown = new ManualResetEvent( false );
            form.Shown += delegate { shown.Set(); };
            // Application.Run gives the form a message loop on its own thread, and Shown tells the
            // test the form is up.
            var ui = new Thread( () => Application.Run( form ) );
            ui.Start();
            Assert.True( shown.WaitOne( 30000 ) );

            var ranOn = -1;
            // ranOn is read right away, so the test expects TryInvoke to return only after the
            // action ran on the UI thread.
            Assert.True( form.TryInvoke( () => { ranOn = Thread.CurrentThread.ManagedThreadId; } ) );
            Assert.Equal( ui.ManagedThreadId, ranOn );

            // Closing the main form ends Application.Run, so the thread exits; the later TryInvoke
            // returns false and doesn't run its action.
            form.TryInvoke( form.Close );
            Assert.True( ui.Join( 30000 ) );
            Assert.False( form.TryInvoke( () => { ranOn = 0; } ) );
            Assert.Equal( ui.ManagedThreadId, ranOn );
        }

        [Fact]
        public void HashCodeSkipsNullsUnlessTold()
        {
            // With true, putting a null in gives the same result as leaving it out; with false, it
            // doesn't.
            Assert.Equal( 9018, HashCode.Generate( true, 1, 2 ) );
            Assert.Equal( 9018, HashCode.Generate( true, 1, null, 2 ) );
            Assert.Equal( 207370, HashCode.Generate( false, 1, null, 2 ) );
        }

        [Fact]
        public void OrderedEnumerableSortsByKeysThenBySourceOrder()
        {
            // Lengths are 4, 3, 5, 4, 4; the ties keep input order under both OrderBy and
            // OrderByDescending.
            var words = new[] { "pear", "fig", "apple", "kiwi", "date" };
            var byLength = OrderedEnumerable.OrderBy( words, w => w.Length );
            Assert.Equal( new[] { "fig", "pear", "kiwi", "date", "apple" }, byLength );
            Assert.Equal( new[] { "fig", "date", "kiwi", "pear", "apple" }, OrderedEnumerable.ThenBy( byLength, w => w ) );
            // Here OrderThenBy orders ties by second letter, a, e, i; on the plain array below it
            // sorts by that letter alone.
            Assert.Equal( new[] { "fig", "date", "pear", "kiwi", "apple" }, OrderedEnumerable.OrderThenBy( byLength, w => w[ 1 ] ) );
            Assert.Equal( new[] { "apple", "pear", "kiwi", "date", "fig" }, OrderedEnumerable.OrderByDescending( words, w => w.Length ) );
            Assert.Equal( new[] { "date", "pear", "fig", "kiwi", "apple" }, OrderedEnumerable.OrderThenBy( words, w => w[ 1 ] ) );
            Assert.Empty( OrderedEnumerable.OrderBy( new List<string>(), w => w ) );
        }

        [Fact]
        public void RangeMapJoinsNeighboursAndSplitsAroundANewValue()
        {
            var map = new RangeMap<string>();
            // Keys set one by one to the same value merge into one range, printed as start-end,
            // value.
            for( var key = 3; key <= 7; key++ )
                map[ key ] = "a";
            Assert.Equal( "3-7, a", map.ToString() );

            // A new value inside a range splits it, each side keeping the old value.
            map[ 5 ] = "b";
            Assert.Equal( "3-4, a\n5-5, b\n6-7, a", map.ToString() );
            Assert.Equal( "b", map[ 5 ] );

            map[ 3 ] = "c";
            map[ 7 ] = "c";
            map[ 5 ] = "d";
            Assert.Equal( "3-3, c\n4-4, a\n5-5, d\n6-6, a\n7-7, c", map.ToString() );

            string value;
            Assert.True( map.TryGet( 6, out value ) );
            Assert.Equal( "a", value );
            Assert.False( map.TryGet( 8, out value ) );
            // For a key outside every range, TryGet gives false and the indexer throws.
            Assert.Throws<System.IndexOutOfRangeException>( () => map[ 2 ] );
        }

        [Fact]
        public void ReadOnlyDictionaryReadsThroughAndRefusesWrites()
        {
            var inner = new Dictionary<string, int>();
            var dictionary = new ReadOnlyDictionary<string, int>( inner );
            // Added after wrapping yet visible below, so reads go to the inner dictionary.
            inner[ "a" ] = 1;

            Assert.Equal( 1, dictionary[ "a" ] );
            Assert.True( dictionary.ContainsKey( "a" ) );
            Assert.Throws<System.Data.ReadOnlyException>( () => dictionary[ "b" ] = 2 );
            Assert.Throws<System.Data.ReadOnlyException>( () => dictionary.Remove( "a" ) );
            Assert.Single( inner );
        }

        [Fact]
        public void SafeDictionaryAddsRemovesAndReplacesByPredicate()
        {
            var dictionary = new SafeDictionary<string, int>();
            Assert.Equal( 0, dictionary.TryAdd( "a", 1 ) );
            // The second TryAdd keeps the value 1, which the x == 1 removal below relies on.
            Assert.Equal( 1, dictionary.TryAdd( "a", 2 ) );
            dictionary[ "b" ] = 2;
            dictionary[ "c" ] = 3;

            Assert.False( dictionary.RemoveIf( "a", x => x > 1, false ) );
            // On a missing key with last argument true, RemoveIf returns true.
            Assert.True( dictionary.RemoveIf( "missing", x => true, true ) );
            Assert.True( dictionary.RemoveIf( "a", x => x == 1, false ) );
            // Holding b = 2 and c = 3, ExtractIf removes c and returns its value.
            Assert.Equal( new[] { 3 }, dictionary.ExtractIf( x => x > 2 ) );
            Assert.Equal( new[] { "b" }, dictionary.Keys );

            // For the missing d, the last argument decides: false adds nothing, true adds 4
            // despite a false predicate.
            Assert.False( dictionary.ReplaceIf( "d", x => true, 4, false ) );
            Assert.False( dictionary.ContainsKey( "d" ) );
            Assert.True( dictionary.ReplaceIf( "d", x => false, 4, true ) );
            Assert.Equal( 4, dictionary[ "d" ] );
        }

        [Fact]
        public void SafeBaseDictionaryValuesAreASnapshot()
        {
            IBaseDictionary<string, int> dictionary = new SafeBaseDictionary<string, int>();
            dictionary[ "a" ] = 1;
            var values = dictionary.Values;
            // Values is a separate list, so this Add leaves the dictionary alone.
            values.Add( 2 );
            dictionary[ "b" ] = 3;

            Assert.Equal( new[] { 1, 2 }, values );
            Assert.Equal( 2, dictionary.Count );
            Assert.Equal( new[] { 1, 3 }, dictionary.Values );
        }

        [Fact]
        public void SafeDefaultDictionaryCreatesAMissingValueOnce()
        {
            var dictionary = new SafeDefaultDictionary<string, List<int>>();
            var list = dictionary[ "a" ];
            list.Add( 1 );

            // The first read created and stored the list; a new key gets its own.
            Assert.Same( list, dictionary[ "a" ] );
            Assert.True( dictionary.ContainsKey( "a" ) );
            Assert.NotSame( list, dictionary[ "b" ] );
        }

        [Fact]
        public void SafeBitArraySetsBitsAndCopies()
        {
            var bits = new SafeBitArray( 4 );
            bits.Set( 1, true );
            Assert.True( bits.Get( 1 ) );
            Assert.False( bits[ 0 ] );

            // SetAll on the source below doesn't reach this copy, which keeps bit 1.
            var copy = new SafeBitArray( bits );
            bits.SetAll( true );
            Assert.True( bits[ 3 ] );
            Assert.False( copy[ 3 ] );
            Assert.True( copy[ 1 ] );
        }

        [Fact]
        public void SchedulerRunsADueTaskAndMovesItToTheNextDay()
        {
            var ran = new ManualResetEvent( false );
            var task = new ScheduledTask( "soon", System.DateTime.Now.TimeOfDay.Add( System.TimeSpan.FromSeconds( 1.5 ) ),
                                          () => { ran.Set(); return true; } );
            var due = task.Next;
            var scheduler = new Scheduler();
            scheduler.Start();
            scheduler.Add( task );
            try
            {
                Assert.True( ran.WaitOne( 30000 ) );
                // After a true result, Next moves exactly one day past its earlier value.
                Assert.True( SpinWait.SpinUntil( () => task.Next == due.AddDays( 1 ), 5000 ) );
            }
            finally
            {
                scheduler.Stop();
            }
        }

        [Fact]
        public void SchedulerTakesAnAddWhileItsTasksRun()
        {
            var second = new ManualResetEvent( false );
            var scheduler = StartDuringASlowTask( 0.6, second );
            try
            {
                // Added while the slow task sleeps; the 0.6 s task must still run.
                scheduler.Add( new ScheduledTask( "midnight", System.TimeSpan.Zero, () => true ) );
                Assert.True( second.WaitOne( 3000 ) );
            }
            finally
            {
                scheduler.Stop();
            }
        }

        [Fact]
        public void SchedulerStoppedWhileItsTasksRunStaysStopped()
        {
            var late = new ManualResetEvent( false );
            // Stopped during the slow task's sleep, the 2 s task must not run.
            StartDuringASlowTask( 2, late ).Stop();
            Assert.False( late.WaitOne( 3000 ) );
        }

        // Returns while a task due in 0.5 s still runs; a second task, due after the given delay, sets ran.
        private static Scheduler StartDuringASlowTask( double seconds, ManualResetEvent ran )
        {
            // Both tasks go in before Start, and the slow one sleeps 0.5 s after signalling.
            var started = new ManualResetEvent( false );
            var scheduler = new Scheduler();
            scheduler.Add( new ScheduledTask( "slow", System.DateTime.Now.TimeOfDay.Add( System.TimeSpan.FromSeconds( 0.5 ) ),
                                              () => { started.Set(); Thread.Sleep( 500 ); return true; } ) );
            scheduler.Add( new ScheduledTask( "other", System.DateTime.Now.TimeOfDay.Add( System.TimeSpan.FromSeconds( seconds ) ),
                                              () => { ran.Set(); return true; } ) );
            scheduler.Start();
            Assert.True( started.WaitOne( 30000 ) );
            return scheduler;
        }

        [Fact]
        public void DeclinedTaskStaysDue()
        {
            // Due at midnight with Last a day back, it starts ready; a false result leaves it
            // ready.
            var task = new ScheduledTask( "declines", System.TimeSpan.Zero, () => false ) { Last = System.DateTime.Now.AddDays( -1 ) };
            Assert.True( task.IsReady );
            task.Execute();
            Assert.True( task.IsReady );
        }
    }
}
