using System;
using System.Diagnostics;

namespace Utilities
{
    /// <summary>
    /// The category of a log message.
    /// </summary>
    public enum Category
    {
        /// <summary>Debugging information.</summary>
        Debug,
        /// <summary>An exception or error.</summary>
        Exception
    }

    /// <summary>
    /// The severity of a log message.
    /// </summary>
    public enum Severity
    {
        /// <summary>For information.</summary>
        Informational,
        /// <summary>An error.</summary>
        Error
    }

    /// <summary>
    /// Writes log messages to the trace listeners.
    /// </summary>
    public static class Logger
    {
        /// <summary>
        /// Write one line to System.Diagnostics.Trace.
        /// </summary>
        /// <param name="message">the message</param>
        /// <param name="category">its category</param>
        /// <param name="severity">its severity</param>
        public static void Write(string message, Category category, Severity severity)
        {
            Trace.WriteLine(string.Format("{0:s} {1} {2}: {3}", DateTime.Now, severity, category, message.Replace(Environment.NewLine, " ")));
        }
    }
}
