namespace SelraTix.Licensing.JWT
{
    /// <summary>
    /// Outcome of a license validation.
    /// </summary>
    public enum LicenseStatus
    {
        VALID,
        INVALID,
        EXPIRED,
        INACTIVE
    }
}
