// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// only the members mpdev calls. See README.
namespace SelraTix.Package.Serialization
{
    /// <summary>
    /// Reads a package file's text.
    /// </summary>
    public interface IPackageSerializer
    {
        T Deserialize<T>(string content);
    }
}
