// Stand-in for the maker's package library, which builds Windows installers and can't be had:
// registers the stand-in builder and serializer. See README.
using Microsoft.Extensions.DependencyInjection;
using SelraTix.Package.Serialization;

namespace SelraTix.Package.Builder
{
    /// <summary>
    /// Registers the package builder and serializer.
    /// </summary>
    public static class PackageBuilderServiceCollectionExtensions
    {
        public static IServiceCollection AddMpPackageBuilder(this IServiceCollection services)
        {
            return services
                .AddSingleton<IPackageSerializer, JsonPackageSerializer>()
                .AddSingleton<IPackageBuilder, PackageBuilder>();
        }
    }
}
