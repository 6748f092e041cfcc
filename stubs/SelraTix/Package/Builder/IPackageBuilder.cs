// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// only the members mpdev calls. See README.
using System.Collections.Generic;
using SelraTix.Commons;

namespace SelraTix.Package.Builder
{
    /// <summary>
    /// Builds the package a package file describes, reporting progress as it goes.
    /// </summary>
    public interface IPackageBuilder
    {
        void Build(string packageFile, IDictionary<string, string> properties, ProgressCallback progressCallback);
    }
}
