/*
 * Sets up and runs the command-line tool: it picks the console message format and verbosity from
 * the raw arguments, builds a license manager from embedded resources, registers the commands and
 * services in a dependency-injection container, and hands the arguments to the command-line
 * executor. The stopwatch started first is registered as a singleton so commands can report the
 * whole run's elapsed time. Any exception that escapes the executor becomes exit code 1, and a
 * normal return gives 0.
 */
using SelraTix.AppInsights;
using SelraTix.CLBase;
using SelraTix.Licensing.JWT;
using SelraTix.MpDev.Exe;
using SelraTix.Package.Builder;
using SelraTix.Updates;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;

namespace MpDev.Exe;

public class Program
{
    public static readonly CommandLineArg UseMsBuildMessageFormat = new ("--use-msbuild-message-format", () => "true");
    public static readonly CommandLineArg VerboseOption = new ("--verbose");

    public static int Main(string[] args)
    {
        System.Diagnostics.Stopwatch executionTimer = new();
        executionTimer.Start();

        // An explicit --use-msbuild-message-format wins and turns the format on only when its
        // value parses as true, so "false" keeps it off even for activate or build. Without the
        // flag, those two commands switch it on.
        if (CLCommand.ContainsParam(args, UseMsBuildMessageFormat))
        {
            if (bool.TryParse(CLCommand.GetParamValue(args, UseMsBuildMessageFormat), out bool value) && value)
            {
                MpDevConsole.UseMsBuildMessageFormat(true);
            }
        }
        else if ("activate".Equals(args.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) || "build".Equals(args.FirstOrDefault(), StringComparison.OrdinalIgnoreCase))
        {
            MpDevConsole.UseMsBuildMessageFormat(true);
        }

        try
        {
            MpDevConsole.UseVerbose(CLCommand.ContainsParam(args, VerboseOption));

            Assembly entryAssembly = Assembly.GetEntryAssembly();

            // The per-user file under the roaming app-data folder and the shared file beside the
            // executable are both passed on, and LicenseManager checks them in that order.
            string userLicenseLocation = Environment.ExpandEnvironmentVariables(@"%AppData%\SelraTix Dev\license.txt");
            string allUsersLicenseLocation = Path.Combine(Path.GetDirectoryName(entryAssembly.Location), "license.txt");

            string securityHeader = MpDevResources.SecurityHeader;

            using X509Certificate2 publicCert = new (MpDevResources.SelraTixCert);
            // License token signatures are checked against the public key of this embedded
            // certificate.
            X509SecurityKey securityKey = new (publicCert);
            LicenseManager licenseManager = new (userLicenseLocation, allUsersLicenseLocation, securityHeader, securityKey);

            // All four commands are registered under ICLCommand, and the license manager and
            // stopwatch are registered as ready instances, so every command gets the same ones.
            var serviceProvider = new ServiceCollection()
                .AddSingleton<ICLCommand, BuildCommand>()
                .AddSingleton<ICLCommand, ActivateCommand>()
                .AddSingleton<ICLCommand, HelpCommand>()
                .AddSingleton<ICLCommand, VersionCommand>()
                .AddSingleton<CommandLineExecutor>()
                .AddSingleton<UpdatesService>()
                .AddSingleton(licenseManager)
                .AddSingleton(executionTimer)
                .AddMpPackageBuilder()
                .AddMpAppInsights(MpDevResources.AppInsightsConnectionString, MpDevResources.TelementryControlUrl, MpDevResources.SubscriptionKey)
                .BuildServiceProvider();

            serviceProvider.GetService<CommandLineExecutor>().Execute(args);
        }
        catch (ExitWithErrorException)
        {
            // No message is printed for this exception, because BuildCommand prints its message
            // before throwing it.
            return 1;
        }
        catch (UnsupportedCLArgException uclae)
        {
            MpDevConsole.WriteError($"{uclae.Message} See \"mpdev help\".");
            return 1;
        }
        catch (Exception e)
        {
            MpDevConsole.WriteError(e);
            return 1;
        }

        executionTimer.Stop();

        return 0;
    }
}
