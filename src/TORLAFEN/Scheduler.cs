/*
 * Runs named tasks once a day at a set time of day, driven by a single one-shot Timer. Start sorts
 * tasks by their next due time and arms the timer for the earliest one; when it fires, every due
 * task runs and ResetTimer rebuilds the timer through Stop and Start. Each public method and the
 * callback lock the Scheduler instance, so adding, clearing and firing never interleave. Each
 * ScheduledTask derives its next due moment from its time of day and the time its action last
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using BRIRETO.CommLib;

namespace TORLAFEN
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Scheduler
    {
        private readonly List<ScheduledTask> _list = new List<ScheduledTask>();
        private bool _running;
        private Timer _timer;

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Start()
        {
            _running = true;
            if( _list.Count == 0 )
                return;

            _list.Sort();

            var first = _list[ 0 ];

            var timeUntilNextExecution = first.Next - DateTime.Now;
            // An overdue first task, with a negative wait, is given a 5000 ms delay rather than
            // firing at once; a wait under 1 ms is raised to 1 ms.
            if( timeUntilNextExecution.TotalMilliseconds < 0 )
                timeUntilNextExecution = TimeSpan.FromMilliseconds( 5000 );
            else if( timeUntilNextExecution.TotalMilliseconds < 1 )
                timeUntilNextExecution = TimeSpan.FromMilliseconds( 1 );

            // The due time is capped at uint.MaxValue - 1 ms, about 49.7 days, the largest the
            // Timer accepts; a period of 0 makes the timer fire only once.
            _timer = new Timer( TimerCallback, this,
                               Math.Min( (long)timeUntilNextExecution.TotalMilliseconds, uint.MaxValue - 1 ), 0 );
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Stop()
        {
            _running = false;
            if( _timer != null )
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Add(ScheduledTask task)
        {
            // A task whose Next is DateTime.MaxValue or is further away than the timer cap is
            // dropped without notice.
            if (!task.IsValid)
                return;

            _list.Add(task);
            // While running, the timer is rebuilt so that a new task due before the current
            // earliest one is picked up.
            if( _running )
                ResetTimer();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Clear()
        {
            Stop();
            _list.Clear();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void ResetTimer()
        {
            Stop();
            Start();
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void TimerCallback( object state )
        {
            // A Stop that came while this callback waited for the lock stands.
            if( !_running )
                return;

            Run();
            // The timer fires only once, so it has to be rebuilt after each run to wait for the
            // next earliest task.
            ResetTimer();
        }

        private void Run()
        {
            _list.ForEach( x =>
            {
                // Due is judged per task against the clock at that moment; each due task runs in
                // turn, in list order.
                if( !x.IsReady )
                    return;

                try
                {
                    x.Execute();
                }
                catch( Exception e )
                {
                    Log.WriteLine( Severity.Err, "Scheduled task exception: {0}", e );
                }
            } );

            // Invalid tasks are removed only from the tail, stopping at the first valid one from
            // the end; an invalid task further up the list stays until it reaches the end.
            while( _list.Count > 0 && !_list[ _list.Count - 1 ].IsValid )
            {
                _list.RemoveAt( _list.Count - 1 );
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ScheduledTask : IComparable<ScheduledTask>
    {
        public readonly string Name;
        public readonly TimeSpan ExecutionTime;
        private readonly MyFunc<bool> _action;

        /// <summary>
        /// Starts at construction time, so a task created after today's time of day first runs
        /// tomorrow.
        /// </summary>
        public DateTime Last = DateTime.Now;

        private const long MAX_VALUE = uint.MaxValue - 1;

        public virtual DateTime Next
        {
            get
            {
                // Today's date plus ExecutionTime, moved one day later when that moment is not
                // after Last; for ExecutionTime 03:00 and Last today at 03:00:05, Next is tomorrow
                // at 03:00.
                var result = DateTime.Today.Add( ExecutionTime );
                if( result <= Last )
                    result = result.AddDays( 1 );
                return result;
            }
        }

        public ScheduledTask( string name, TimeSpan executionTime, MyFunc<bool> action )
        {
            Name = name;
            ExecutionTime = executionTime;
            _action = action;
        }

        public void Execute()
        {
            Log.WriteLine( Severity.Inf, "Scheduled task: {0}", Name );
            try
            {
                // Only success moves Last; on a decline or an exception Next stays in the past, so
                // the following Start arms the timer for 5000 ms and the task is tried again then.
                if( _action() )
                {
                    Last = DateTime.Now;
                    Log.WriteLine( Severity.Inf, "Scheduled task {0} executed. Next execution is {1}", Name, Next );
                }
                else
                {
                    Log.WriteLine( Severity.Inf, "Scheduled task declined: {0}", Name );
                }
            }
            catch( Exception e )
            {
                Log.WriteLine( Severity.Inf, "Scheduled task {0} failed: {1}", Name, e );
            }
        }

        public bool IsReady { get { return DateTime.Now >= Next; } }

        /// <summary>
        /// MAX_VALUE equals the cap Start puts on the timer, so a valid task's wait always fits in
        /// one timer period.
        /// </summary>
        public bool IsValid { get { return Next != DateTime.MaxValue && ( Next - DateTime.Now ).TotalMilliseconds < MAX_VALUE; }}

        public override string ToString() { return string.Format( "{0} at {1}", Name, Next ); }

        /// <summary>
        /// Next is recomputed from the clock on each call, so Sort orders tasks by their due time
        /// at that moment.
        /// </summary>
        public int CompareTo( ScheduledTask other ) { return Next.CompareTo( other.Next ); }
    }
}
