// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// only the members mpdev calls. See README.
using System.Collections.Generic;

namespace SelraTix.Package
{
    /// <summary>
    /// A package file's contents: what to build and which files go in.
    /// </summary>
    public class Package
    {
        public string Name { get; set; }

        public string Version { get; set; }

        public List<string> Files { get; set; } = [];
    }
}
