/*
 * Sends build events through Application Insights and probes a control URL to report whether the
 * telemetry servers answer. TestConnections sends a GET carrying the subscription key. A
 * non-success status or any exception becomes offline, so callers get a status rather than an
 * error. SendEvent tracks the event and then flushes, so the event has been handed on before the
 * task completes. Both clients are created once for each provider instance.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.Extensibility;

namespace SelraTix.AppInsights
{
    /// <summary>
    /// Sends events through Application Insights; the control URL tells whether the servers are up.
    /// </summary>
    public class AppInsightsTelemetryProvider : ITelemetryProvider
    {
        private readonly HttpClient _httpClient = new ();
        private readonly TelemetryClient _telemetryClient;
        private readonly string _telemetryControlUrl;
        private readonly string _subscriptionKey;

        public AppInsightsTelemetryProvider(string connectionString, string telemetryControlUrl, string subscriptionKey)
        {
            _telemetryClient = new TelemetryClient(new TelemetryConfiguration { ConnectionString = connectionString });
            _telemetryControlUrl = telemetryControlUrl;
            _subscriptionKey = subscriptionKey;
        }

        public async Task<TelemetryServerStatus> TestConnections()
        {
            using HttpRequestMessage request = new (HttpMethod.Get, _telemetryControlUrl);
            // The key is sent on every probe, and the control endpoint judges access by this
            // header.
            request.Headers.Add("Ocp-Apim-Subscription-Key", _subscriptionKey);
            try
            {
                using HttpResponseMessage response = await _httpClient.SendAsync(request);
                return response.IsSuccessStatusCode ? TelemetryServerStatus.online : TelemetryServerStatus.offline;
            }
            catch
            {
                return TelemetryServerStatus.offline;
            }
        }

        public async Task SendEvent(MpDevBuildTelemetryEvent telemetryEvent)
        {
            _telemetryClient.TrackEvent(telemetryEvent.Name, telemetryEvent.Properties);
            // Flushing here, instead of relying on batching, matters for a short-lived process
            // that may exit right after the build.
            await _telemetryClient.FlushAsync(CancellationToken.None);
        }
    }
}
