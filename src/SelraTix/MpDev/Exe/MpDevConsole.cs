/*
 * Shared console writer for mpdev. Two static switches, set once by callers through
 * UseMsBuildMessageFormat and UseVerbose, shape every later write. ERROR and WARN messages get
 * "mpdev : error : " or "mpdev : warning : " prefixes when the MSBuild format is on, plus red or
 * yellow unless the caller passes a colour. INFO messages are written unchanged. Because the state
 * is static, a switch set in one run stays set for any later call in the same process until it is
 * set again.
 */
using System;
using SelraTix.Commons;

namespace SelraTix.MpDev.Exe
{
    /// <summary>
    /// Writes mpdev's output to standard output, in colour or in the message format MSBuild's Exec
    /// task reads.
    /// </summary>
    internal static class MpDevConsole
    {
        private const int SeparatorWidth = 60;

        /// <summary>
        /// False until UseMsBuildMessageFormat is called, so output written earlier has no prefix.
        /// </summary>
        private static bool _useMsBuildMessageFormat;

        private static bool _verbose;

        public static void UseMsBuildMessageFormat(bool useMsBuildMessageFormat)
        {
            _useMsBuildMessageFormat = useMsBuildMessageFormat;
        }

        public static void UseVerbose(bool verbose)
        {
            _verbose = verbose;
        }

        public static void WriteLine(string message, ProgressCallback.MessageSeverity severity = ProgressCallback.MessageSeverity.INFO, ConsoleColor? color = null)
        {
            // Only ERROR and WARN are rewritten. A caller's explicit colour wins over the default
            // because of ??=.
            if (severity == ProgressCallback.MessageSeverity.ERROR)
            {
                message = _useMsBuildMessageFormat ? "mpdev : error : " + message : message;
                color ??= ConsoleColor.Red;
            }
            else if (severity == ProgressCallback.MessageSeverity.WARN)
            {
                message = _useMsBuildMessageFormat ? "mpdev : warning : " + message : message;
                color ??= ConsoleColor.Yellow;
            }

            if (color.HasValue)
            {
                // Console colour is global, so it is reset right after the line, and later
                // uncoloured writes use the default colours.
                Console.ForegroundColor = color.Value;
                Console.WriteLine(message);
                Console.ResetColor();
                return;
            }

            Console.WriteLine(message);
        }

        public static void WriteError(string message)
        {
            WriteLine(message, ProgressCallback.MessageSeverity.ERROR);
        }

        /// <summary>
        /// The message only, or the whole exception with --verbose.
        /// </summary>
        public static void WriteError(Exception exception)
        {
            // With --verbose the stack trace and inner exceptions are written as well. Either way
            // the text goes out as an ERROR line.
            WriteError(_verbose ? exception.ToString() : exception.Message);
        }

        public static void WriteMpdevASCIIArt()
        {
            Console.WriteLine(@" __  __ ___ ___  _____   __");
            Console.WriteLine(@"|  \/  | _ \   \| __\ \ / /");
            Console.WriteLine(@"| |\/| |  _/ |) | _| \ V /");
            Console.WriteLine(@"|_|  |_|_| |___/|___| \_/");
        }

        /// <summary>
        /// A line of dashes with the title in it, or a plain line for an empty title.
        /// </summary>
        public static void WriteSeparatorLine(string title)
        {
            // Example: "Building Demo" gives "--- Building Demo " (18 characters) padded with 42
            // dashes to 60. A title longer than 56 characters is not cut, and a null or empty
            // title gives 60 dashes.
            Console.WriteLine(title.IsEmpty() ? new string('-', SeparatorWidth) : ("--- " + title + " ").PadRight(SeparatorWidth, '-'));
        }

        public static void WriteExecutionStatus(bool hasErrors, bool hasWarnings)
        {
            // Errors take precedence: with both errors and warnings the result is "Build failed.".
            if (hasErrors)
            {
                WriteLine("Build failed.", color: ConsoleColor.Red);
            }
            else if (hasWarnings)
            {
                WriteLine("Build succeeded with warnings.", color: ConsoleColor.Yellow);
            }
            else
            {
                WriteLine("Build succeeded.", color: ConsoleColor.Green);
            }
        }
    }
}
