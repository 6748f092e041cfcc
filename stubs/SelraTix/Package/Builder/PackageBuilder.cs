// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// it reads the package and checks its files, but writes no installer. See README.
using System.Collections.Generic;
using System.IO;
using SelraTix.Commons;
using SelraTix.Package.Serialization;

namespace SelraTix.Package.Builder
{
    /// <summary>
    /// Fills in $(name) properties, reads the package and checks that each of its files exists.
    /// </summary>
    public class PackageBuilder : IPackageBuilder
    {
        private readonly IPackageSerializer _packageSerializer;

        public PackageBuilder(IPackageSerializer packageSerializer)
        {
            _packageSerializer = packageSerializer;
        }

        public void Build(string packageFile, IDictionary<string, string> properties, ProgressCallback progressCallback)
        {
            string content = File.ReadAllText(packageFile);
            foreach (KeyValuePair<string, string> property in properties)
            {
                content = content.Replace("$(" + property.Key + ")", property.Value);
            }

            Package package = _packageSerializer.Deserialize<Package>(content);
            progressCallback.Report($"Preparing to build {package.Name} package");
            if (package.Version.IsEmpty())
            {
                progressCallback.Report("Package has no version.", ProgressCallback.MessageSeverity.WARN);
            }

            foreach (string file in package.Files)
            {
                if (File.Exists(file))
                {
                    progressCallback.Report("Adding " + file);
                }
                else
                {
                    progressCallback.Report("File not found: " + file, ProgressCallback.MessageSeverity.ERROR);
                }
            }

            progressCallback.Report($"Checked {package.Files.Count} file(s); this stand-in writes no installer.");
        }
    }
}
