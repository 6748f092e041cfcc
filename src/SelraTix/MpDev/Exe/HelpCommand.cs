/*
 * Prints mpdev's usage text for the "help" command, whatever other arguments follow it. The
 * executor matches the name "help" without regard to case. The lines are plain INFO writes, so
 * they carry neither colour nor the MSBuild prefix. ProgramTests checks the build, activate and
 * --use-msbuild-message-format lines word for word, so changing those strings breaks
 * Help_ListsCommandsAndOptions.
 */
using SelraTix.CLBase;

namespace SelraTix.MpDev.Exe
{
    /// <summary>
    /// Handles "help": how to use mpdev.
    /// </summary>
    internal class HelpCommand : CLCommand
    {
        public override string[] Commands => ["help"];

        public override void Execute(string[] args)
        {
            MpDevConsole.WriteLine("Usage: mpdev <command> [options]");
            MpDevConsole.WriteLine("");
            MpDevConsole.WriteLine("Commands:");
            MpDevConsole.WriteLine("  build <package file> [--working-dir <dir>] [--properties <name>=<value> ...]");
            MpDevConsole.WriteLine("      Builds the package that the package file describes.");
            MpDevConsole.WriteLine("  activate <license key> [--all-users]");
            MpDevConsole.WriteLine("      Activates SelraTix Dev for this user, or for all users.");
            MpDevConsole.WriteLine("  help");
            MpDevConsole.WriteLine("      Shows this help.");
            MpDevConsole.WriteLine("  version");
            MpDevConsole.WriteLine("      Shows the version.");
            MpDevConsole.WriteLine("");
            MpDevConsole.WriteLine("Options:");
            MpDevConsole.WriteLine("  --verbose");
            MpDevConsole.WriteLine("      Shows whole exceptions, not only their messages.");
            MpDevConsole.WriteLine("  --use-msbuild-message-format [true|false]");
            MpDevConsole.WriteLine("      Writes errors and warnings as MSBuild reads them; on by default for build and activate.");
        }
    }
}
