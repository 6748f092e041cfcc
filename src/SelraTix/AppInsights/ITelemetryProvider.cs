using System.Threading.Tasks;

namespace SelraTix.AppInsights
{
    /// <summary>
    /// Checks the telemetry servers and sends events to them.
    /// </summary>
    public interface ITelemetryProvider
    {
        Task<TelemetryServerStatus> TestConnections();

        Task SendEvent(MpDevBuildTelemetryEvent telemetryEvent);
    }
}
