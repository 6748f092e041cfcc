namespace SelraTix.Updates
{
    /// <summary>
    /// Addresses of the update service.
    /// </summary>
    public static class UpdateApi
    {
        public const string GetLatestVersionMPDEV = "http://localhost:5080/updates/mpdev/latest";
    }
}
