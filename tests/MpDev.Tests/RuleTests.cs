/*
 * Unit checks of the rules under the end-to-end jobs. LicenseManager precedence: no license files
 * at all gives INACTIVE, while an unreadable all-users file gives INVALID. Activation of a key
 * that fails signature checks still returns the decoded license and writes nothing. CLCommand
 * option parsing covers case, value lists, defaults and a missing value. TestConnections reports
 * offline when the control URL gets no answer. Each license test uses its own temp folder, so the
 * user and all-users paths never collide with real ones.
 */
using System.IO;
using System.Threading.Tasks;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Tokens;
using SelraTix.AppInsights;
using SelraTix.CLBase;
using SelraTix.Licensing.JWT;
using SelraTix.MpDev.Exe;
using Xunit;

namespace MpDev.Tests
{
    /// <summary>
    /// The rules the jobs rest on: license file precedence, option parsing, the offline check.
    /// No signed key is made: the placeholder certificate accepts none.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds the manager with the same security header and certificate key mpdev uses, but
        /// with test-chosen license paths.
        /// </summary>
        private static LicenseManager NewLicenseManager(string userLicenseLocation, string allUsersLicenseLocation)
        {
            return new LicenseManager(userLicenseLocation, allUsersLicenseLocation, MpDevResources.SecurityHeader, new X509SecurityKey(X509CertificateLoader.LoadCertificate(MpDevResources.SelraTixCert)));
        }

        [Fact]
        public void LicenseManager_Validate_ReportsInvalidFileOverMissingOne()
        {
            string folder = Directory.CreateTempSubdirectory("mpdev").FullName;
            string user = Path.Combine(folder, "user.txt");
            string allUsers = Path.Combine(folder, "all-users.txt");

            // With neither file present the status is INACTIVE. Writing only the all-users file
            // then turns it into INVALID.
            Assert.Equal(LicenseStatus.INACTIVE, NewLicenseManager(user, allUsers).Validate().Status);

            File.WriteAllText(allUsers, "eyJ0IjoiRSJ9.c2ln");
            Assert.Equal(LicenseStatus.INVALID, NewLicenseManager(user, allUsers).Validate().Status);
        }

        [Fact]
        public void LicenseManager_Activate_UnsignedBase64UrlKey_IsRefusedWithItsLicense()
        {
            string folder = Directory.CreateTempSubdirectory("mpdev").FullName;

            // Payload {"e":"a@b.c","o":"Ab~C","t":"E","exp":1900000000}, whose encoding holds '-'.
            LicenseValidationResult result = NewLicenseManager(Path.Combine(folder, "user.txt"), Path.Combine(folder, "all-users.txt"))
                .Activate("eyJlIjoiYUBiLmMiLCJvIjoiQWJ-QyIsInQiOiJFIiwiZXhwIjoxOTAwMDAwMDAwfQ.c2ln", true);

            // A refused key still comes back with its decoded Org and Email, and the empty folder
            // shows that no license file was written.
            Assert.Equal(LicenseStatus.INVALID, result.Status);
            Assert.Equal("Ab~C", result.License?.Org);
            Assert.Equal("a@b.c", result.License?.Email);
            Assert.Empty(Directory.GetFiles(folder));
        }

        [Fact]
        public void CLCommand_ParsesOptions()
        {
            CommandLineArg format = new ("--format", () => "true");
            // Example: "--properties" takes "a=1" and "b=2" until the next "--" element.
            // "--format" is followed directly by another option, so it has no values and falls
            // back to its default "true". "--working-dir" is last and has no default, so it gives
            // null.
            string[] args = ["build", "p.json", "--PROPERTIES", "a=1", "b=2", "--format", "--working-dir"];

            // Matches "--PROPERTIES", since names are compared without regard to case.
            Assert.True(CLCommand.ContainsParam(args, new ("--properties")));
            Assert.False(CLCommand.ContainsParam(args, new ("--verbose")));
            Assert.Equal("a=1", CLCommand.GetParamValue(args, new ("--properties")));
            Assert.Equal(["a=1", "b=2"], CLCommand.GetParamValues(args, new ("--properties")));
            Assert.Equal("true", CLCommand.GetParamValue(args, format));
            Assert.Null(CLCommand.GetParamValue(args, new ("--working-dir")));
        }

        [Fact]
        public async Task TestConnections_NothingListening_IsOffline()
        {
            AppInsightsTelemetryProvider provider = new (MpDevResources.AppInsightsConnectionString, "http://localhost:1/telemetry/control", MpDevResources.SubscriptionKey);

            // The request either fails or gets no success status, and both paths return offline
            // instead of throwing.
            Assert.Equal(TelemetryServerStatus.offline, await provider.TestConnections());
        }
    }
}
