/*
 * Registers a single AppInsightsTelemetryProvider, built from the given connection string, control
 * URL and key, as the ITelemetryProvider, so every consumer shares its HTTP and telemetry clients.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SelraTix.AppInsights
{
    /// <summary>
    /// Registers the telemetry provider.
    /// </summary>
    public static class AppInsightsServiceCollectionExtensions
    {
        public static IServiceCollection AddMpAppInsights(this IServiceCollection services, string connectionString, string telemetryControlUrl, string subscriptionKey)
        {
            return services.AddSingleton<ITelemetryProvider>(new AppInsightsTelemetryProvider(connectionString, telemetryControlUrl, subscriptionKey));
        }
    }
}
