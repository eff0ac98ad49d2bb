/*
 * Carries the outcome of a check as a pass flag plus a decline message; the & operators chain
 * checks so that the first failure is the result.
 */
using System;
using System.Windows.Forms;

namespace TORLAFEN
{
    public struct CheckResult
    {
        public static readonly CheckResult Success = new CheckResult { IsOK = true };

        public string DeclineMessage;
        /// <summary>
        /// A default-constructed CheckResult has IsOK false and a null DeclineMessage, so only
        /// Success or an explicit IsOK = true counts as passing.
        /// </summary>
        public bool IsOK;

        public static CheckResult Fail( string msg )
        {
            return new CheckResult { DeclineMessage = msg, IsOK = false };
        }

        public static CheckResult Fail( string msg, params object[] args )
        {
            return Fail( string.Format( msg, args ) );
        }

        public static CheckResult operator &( CheckResult first, CheckResult second )
        {
            // Failure short-circuits: Fail("a") & Success gives "a", and the Func overload below
            // does not even evaluate the second check then.
            return first.IsOK ? second : first;
        }

        public static CheckResult operator &( CheckResult first, Func<CheckResult> second )
        {
            return first.IsOK ? second() : first;
        }

        public override string ToString() { return IsOK ? "OK" : DeclineMessage; }
    }
}
