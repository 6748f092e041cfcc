// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// package files are read as JSON. See README.
using System.Text.Json;

namespace SelraTix.Package.Serialization
{
    /// <summary>
    /// Reads package files as JSON, names matched without regard to case.
    /// </summary>
    public class JsonPackageSerializer : IPackageSerializer
    {
        private static readonly JsonSerializerOptions Options = new () { PropertyNameCaseInsensitive = true };

        public T Deserialize<T>(string content)
        {
            return JsonSerializer.Deserialize<T>(content, Options);
        }
    }
}
