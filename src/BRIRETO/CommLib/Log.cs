using System;

namespace BRIRETO.CommLib
{
    public enum Severity
    {
        Err,
        Inf
    }

    public static class Log
    {
        /// <summary>
        /// Writes one console line: the time, the severity and the formatted text.
        /// </summary>
        public static void WriteLine( Severity severity, string format, params object[] args )
        {
            Console.WriteLine( "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, severity, string.Format( format, args ) );
        }
    }
}
