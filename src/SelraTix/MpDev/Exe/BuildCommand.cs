/*
 * Runs the "build" command. It starts a background check for a newer release, prints the version
 * and license details, and enforces the license and connectivity rules. It then builds the package
 * file named by the second argument and streams the builder's progress to the console. A telemetry
 * event describing the package is sent during the build and awaited after it. Errors and warnings
 * are counted from progress messages and exceptions, a summary is always printed, and any error
 * ends in ExitWithErrorException.
 */
using SelraTix.AppInsights;
using SelraTix.CLBase;
using SelraTix.Commons;
using SelraTix.Licensing.JWT;
using SelraTix.Package;
using SelraTix.Package.Builder;
using SelraTix.Package.Serialization;
using SelraTix.Updates;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SelraTix.MpDev.Exe
{
    internal class BuildCommand : CLCommand
    {
        private static readonly CommandLineArg WorkingDirArg = new ("--working-dir");

        private static readonly CommandLineArg PropertiesArg = new ("--properties");

        private readonly IPackageBuilder _packageBuilder;

        private readonly IPackageSerializer _packageSerializer;

        private readonly LicenseManager _licenseManager;

        private readonly ITelemetryProvider _telemetryProvider;

        /// <summary>
        /// This is the stopwatch started in Main, so the summary duration covers the whole process
        /// and not only this command.
        /// </summary>
        private readonly Stopwatch _commandLineExecutionTimer;
        
        private readonly UpdatesService _updatesService;

        public BuildCommand(
            IPackageBuilder packageBuilder,
            IPackageSerializer packageSerializer,
            LicenseManager licenseManager,
            ITelemetryProvider telemetryProvider,
            Stopwatch commandLineExecutionTimer,
            UpdatesService updatesService)
        {
            _packageBuilder = packageBuilder;
            _packageSerializer = packageSerializer;
            _licenseManager = licenseManager;
            _telemetryProvider = telemetryProvider;
            _commandLineExecutionTimer = commandLineExecutionTimer;
            _updatesService = updatesService;
        }

        public override string[] Commands => ["build"];

        public override void Execute(string[] args)
        {
            string lastMessage;
            int warningCount = 0;
            int errorCount = 0;
            Assembly entryAssembly = Assembly.GetEntryAssembly();

            try
            {
                // Started first so the network request overlaps the console output and license
                // check; its result is read further down.
                var checkVersionTask = _updatesService.GetNewestVersion(UpdateApi.GetLatestVersionMPDEV);
                
                MpDevConsole.WriteMpdevASCIIArt();

                MpDevConsole.WriteSeparatorLine("Initializing");

                string version = FileVersionInfo.GetVersionInfo(entryAssembly.Location).FileVersion;
                MpDevConsole.WriteLine("SelraTix Dev " + version);

                LicenseValidationResult licenseValidationResult = _licenseManager.Validate();
                if (licenseValidationResult.Status == LicenseStatus.INACTIVE)
                {
                    MpDevConsole.WriteLine("License Type: Free - for non-commercial use only");
                }
                else if (licenseValidationResult.Status == LicenseStatus.INVALID)
                {
                    MpDevConsole.WriteLine("License Type: Invalid");
                }
                else if (licenseValidationResult.License != null)
                {
                    MpDevConsole.WriteLine("License Type: " + licenseValidationResult.License.TypeDisplay);
                    MpDevConsole.WriteLine("Licensed To: " + licenseValidationResult.License.Org + ", " + licenseValidationResult.License.Email);
                    // Exp is in Unix seconds. One day is subtracted before the local date is
                    // taken, so an expiry at 00:00 local time on a given day is shown as the day
                    // before.
                    var exp = DateTimeOffset.FromUnixTimeSeconds(licenseValidationResult.License.Exp).LocalDateTime;
                    exp = exp.AddDays(-1);
                    var expirationDate = exp.Date;
                    MpDevConsole.WriteLine("License Expiration Date: " + expirationDate.ToShortDateString());
                }

                // Any failure of the update check, such as a network error or a version string
                // that cannot be parsed, is ignored so the build still runs.
                try
                {
                    Version newestVersion = checkVersionTask.GetAwaiter().GetResult();
                    Version current = new(version);
                    if (newestVersion.Major > current.Major
                        || (newestVersion.Major == current.Major && (newestVersion.Minor > current.Minor
                            || (newestVersion.Minor == current.Minor && newestVersion.Build > current.Build))))
                    {
	                    MpDevConsole.WriteLine($"A newer version of SelraTix Dev {newestVersion.ToString(3)} is available", color: ConsoleColor.DarkGreen);
	                    MpDevConsole.WriteLine("Download from www.selratix.com", color: ConsoleColor.DarkGreen);
	                }
                }
                catch { }
                
                MpDevConsole.WriteSeparatorLine("Building");
                MpDevConsole.WriteLine("Preparing to build package...");

                if (args.Length < 2 || args[1].IsEmpty())
                {
                    throw new ExitWithErrorException("Package file path argument is missing.");
                }

                string packageFile = args[1];

                if (!File.Exists(packageFile))
                {
                    throw new ExitWithErrorException("Package file does not exist: - \"" + packageFile + "\".");
                }

                // Free use with no license (Inactive) may still build; only invalid or expired
                // licenses stop here.
                if (licenseValidationResult.Status == LicenseStatus.INVALID || licenseValidationResult.Status == LicenseStatus.EXPIRED)
                {
                    throw new ExitWithErrorException(licenseValidationResult.ValidationMsg);
                }

                // When the telemetry servers cannot be reached, only an Enterprise license may
                // continue, and a missing license counts as not Enterprise.
                if (_telemetryProvider.TestConnections().GetAwaiter().GetResult() == TelemetryServerStatus.offline)
                {
                    if (!"E".Equals(licenseValidationResult.License?.Type))
                    {
                        throw new ExitWithErrorException("Offline mode is only supported with \"Enterprise\" license.");
                    }
                }

                if (ContainsParam(args, WorkingDirArg) && GetParamValue(args, WorkingDirArg) is string workingDir && workingDir.IsNotEmpty())
                {
                    // Changes the process working directory, so a relative package path is
                    // resolved against the old directory first.
                    packageFile = Path.GetFullPath(packageFile);
                    Directory.SetCurrentDirectory(workingDir);
                }
                
                IDictionary<string, string> buildProperties = GatherProperties(args);

                string packageContent = File.ReadAllText(packageFile);
                // The package is deserialized here only for the telemetry event; the builder is
                // given the file path.
                MpDevBuildTelemetryEvent telemetryEvent = new (_packageSerializer.Deserialize<SelraTix.Package.Package>(packageContent), licenseValidationResult.License);
                // Not awaited here, so it runs during the build; the finally below waits for it.
                var telemetryEventTask = _telemetryProvider.SendEvent(telemetryEvent);

                lastMessage = string.Empty;
                
                // Each message is counted by severity before duplicates are filtered, so a message
                // identical to the previous one still counts but is not printed again. A message
                // like "Preparing to build X package" also opens a new section titled "Building
                // X".
                ProgressCallback progressCallback = new (delegate(ProgressCallback pc)
                {
                    if (pc.Severity == ProgressCallback.MessageSeverity.ERROR)
                    {
                        errorCount++;
                    }

                    if (pc.Severity == ProgressCallback.MessageSeverity.WARN)
                    {
                        warningCount++;
                    }

                    if (lastMessage.Equals(pc.Message))
                    {
                        return;
                    }

                    Match match = Regex.Match(pc.Message, "(?<=Preparing to build ).*?(?= package)");
                    if (match.Success)
                    {
                        MpDevConsole.WriteSeparatorLine("Building " + match.Value);
                    }

                    lastMessage = pc.Message;
                    MpDevConsole.WriteLine(lastMessage, pc.Severity);
                });

                try
                {
                    _packageBuilder.Build(packageFile, buildProperties, progressCallback);
                }
                finally
                {
	                // Waited on even when the build throws, so the event is finished before the
	                // summary.
	                telemetryEventTask.GetAwaiter().GetResult();
                }
            }
            catch (ExitWithErrorException ex)
            {
                // Counted so the summary shows failure, then rethrown unchanged so Main returns 1
                // without printing it again.
                errorCount++;
                MpDevConsole.WriteError(ex.Message);
                throw;
            }
            catch (Exception exception)
            {
                errorCount++;
                MpDevConsole.WriteError(exception);
                // Other exceptions are printed here and converted, so Main does not print them a
                // second time.
                throw new ExitWithErrorException();
            }
            finally
            {
                // Runs on success and on failure. The duration is rounded up to whole seconds, so
                // 3.2 s prints as 4s.
                MpDevConsole.WriteSeparatorLine("Summary");
                MpDevConsole.WriteExecutionStatus(errorCount > 0, warningCount > 0);
                MpDevConsole.WriteLine($"Duration: {Math.Ceiling(_commandLineExecutionTimer.Elapsed.TotalSeconds)}s");
                MpDevConsole.WriteLine($"Warning(s): {warningCount}");
                MpDevConsole.WriteLine($"Error(s): {errorCount}");
                MpDevConsole.WriteSeparatorLine("");
            }

            // Reached only when nothing was thrown; errors reported through progress callbacks
            // still end in ExitWithErrorException.
            if (errorCount > 0)
            {
                throw new ExitWithErrorException();
            }
        }

        /// <summary>
        /// Each --properties value is split on '='. The first piece is the key and the remaining
        /// pieces are joined again with '=' as the value, so "a=b=c" gives key a with value "b=c",
        /// and "a" gives an empty value. Because empty pieces are dropped, "a==b" gives value "b",
        /// and a repeated key makes ToDictionary throw.
        /// </summary>
        private IDictionary<string, string> GatherProperties(string[] args)
        {
            if (ContainsParam(args, PropertiesArg) && GetParamValue(args, PropertiesArg) is string propertyValue && propertyValue.IsNotEmpty())
            {
                return (from arg in GetParamValues(args, PropertiesArg)
                    select arg.Split('=', StringSplitOptions.RemoveEmptyEntries)).ToDictionary(arg => arg[0], arg => (arg.Length <= 1) ? string.Empty : string.Join("=", arg.Skip(1)));
            }

            return new Dictionary<string, string>();
        }
    }
}
