/*
 * Pairs a license status with a message for the user and, optionally, the decoded license; the
 * static instances give one result each for VALID, INVALID, EXPIRED and INACTIVE.
 */
namespace SelraTix.Licensing.JWT
{
    public class LicenseValidationResult
    {
        public static readonly LicenseValidationResult Valid = new(LicenseStatus.VALID, "License is valid.");
        public static readonly LicenseValidationResult Invalid = new(LicenseStatus.INVALID, "Invalid license.");
        public static readonly LicenseValidationResult Expired = new(LicenseStatus.EXPIRED, "License has expired.");
        public static readonly LicenseValidationResult Inactive = new(LicenseStatus.INACTIVE, "Product is not activated.");

        public LicenseStatus Status { get; }

        public string ValidationMsg { get; }

        public License License { get; private set; }

        public LicenseValidationResult(LicenseStatus status, string validationMsg)
        {
            Status = status;
            ValidationMsg = validationMsg;
        }

        /// <summary>
        /// Sets License on this same instance and returns it instead of a new object, so the call
        /// can be chained.
        /// </summary>
        public LicenseValidationResult WithLicense(License license)
        {
            License = license;
            return this;
        }
    }
}
