using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace TALVIDEX.Common
{
    /// <summary>
    /// Trace listener that appends to a log file, one line per message in the form
    /// "yyyy-MM-dd HH:mm:ss.fff message" (the form the .vrl import and LogAnalyser read).
    /// The Trace category is the LogLevel name (TALVIDEX.VRI.Logger passes it); messages more
    /// verbose than Level are dropped, messages without a level name are always written.
    /// </summary>
    public class LoggingTraceListener : TraceListener
    {
        /// <summary>
        /// More verbose levels have larger values, so "Level >= LogLevel.DEBUG" means debug
        /// logging is on. ERROR and DEBUG are second names of Error and Debug.
        /// </summary>
        public enum LogLevel
        {
            Critical = 1,
            Serious = 2,
            Error = 3,
            ERROR = Error,
            Warning = 4,
            Info = 5,
            Debug = 6,
            DEBUG = Debug
        }

        /// <summary>
        /// The most verbose level that is written. Set by the constructor.
        /// </summary>
        public static LogLevel Level = LogLevel.Info;

        private StreamWriter writer;
        private bool atLineStart = true;

        public LoggingTraceListener(string fileName, LogLevel level)
        {
            Level = level;
            FileStream fs = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
            writer = new StreamWriter(fs);
            writer.AutoFlush = true;
        }

        public override void Write(string message)
        {
            WriteText(message);
        }

        public override void WriteLine(string message)
        {
            WriteText(message + Environment.NewLine);
        }

        public override void Write(string message, string category)
        {
            if (ShouldWrite(category))
            {
                Write(message);
            }
        }

        public override void WriteLine(string message, string category)
        {
            if (ShouldWrite(category))
            {
                WriteLine(message);
            }
        }

        private bool ShouldWrite(string category)
        {
            LogLevel level;
            if (category != null && Enum.TryParse(category, true, out level))
            {
                return level <= Level;
            }
            return true;
        }

        /// <summary>
        /// Every line in the file starts with the time stamp, also the later lines of a message
        /// that holds line breaks (an exception's stack trace).
        /// </summary>
        private void WriteText(string text)
        {
            lock (writer)
            {
                string stamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + " ";
                int pos = 0;
                while (pos < text.Length)
                {
                    if (atLineStart)
                    {
                        writer.Write(stamp);
                        atLineStart = false;
                    }
                    int nl = text.IndexOf('\n', pos);
                    if (nl < 0)
                    {
                        writer.Write(text.Substring(pos));
                        break;
                    }
                    writer.Write(text.Substring(pos, nl - pos).TrimEnd('\r'));
                    writer.WriteLine();
                    atLineStart = true;
                    pos = nl + 1;
                }
            }
        }

        public override void Flush()
        {
            writer.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && writer != null)
            {
                writer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
