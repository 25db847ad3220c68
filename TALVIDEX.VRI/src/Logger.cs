/*
 * Writes a message to Trace, using the level's name as the category.
 */
using System.Diagnostics;

namespace TALVIDEX.VRI
{
    public class Logger
    {
        public static void Add(string message, TALVIDEX.Common.LoggingTraceListener.LogLevel level)
        {
            Trace.WriteLine(message, level.ToString());
        }
    }
}
