namespace SelraTix.Licensing.JWT
{
    /// <summary>
    /// Validates one license key.
    /// </summary>
    public interface ILicenseValidator
    {
        LicenseValidationResult Validate(string licenseKey);
    }
}
