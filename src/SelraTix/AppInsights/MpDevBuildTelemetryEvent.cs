using System.Collections.Generic;
using SelraTix.Licensing.JWT;

namespace SelraTix.AppInsights
{
    /// <summary>
    /// The event sent for each build: the license type and the package's file count.
    /// </summary>
    public class MpDevBuildTelemetryEvent
    {
        public MpDevBuildTelemetryEvent(SelraTix.Package.Package package, License license)
        {
            Properties = new Dictionary<string, string>
            {
                ["LicenseType"] = license?.Type ?? "Free",
                ["FileCount"] = package.Files.Count.ToString()
            };
        }

        public string Name => "MpDevBuild";

        public IDictionary<string, string> Properties { get; }
    }
}
