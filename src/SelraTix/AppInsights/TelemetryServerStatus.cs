namespace SelraTix.AppInsights
{
    /// <summary>
    /// Whether the telemetry servers answered.
    /// </summary>
    public enum TelemetryServerStatus
    {
        online,
        offline
    }
}
