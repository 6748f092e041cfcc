using System.Diagnostics;
using System.Reflection;
using SelraTix.CLBase;

namespace SelraTix.MpDev.Exe
{
    /// <summary>
    /// Handles "version": the same version line that build prints.
    /// </summary>
    internal class VersionCommand : CLCommand
    {
        public override string[] Commands => ["version"];

        public override void Execute(string[] args)
        {
            MpDevConsole.WriteLine("SelraTix Dev " + FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion);
        }
    }
}
