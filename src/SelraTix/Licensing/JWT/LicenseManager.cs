/*
 * Finds, caches and stores the tool's license. Validate checks the per-user file and then the
 * all-users file, picks one result and keeps it for the rest of the process. Activate checks a
 * key, writes it to one of the two files when it is valid and replaces the cached result. Token
 * checks are delegated to a LicenseValidator built from the given header and key.
 */
using System.IO;
using Microsoft.IdentityModel.Tokens;

namespace SelraTix.Licensing.JWT
{
    public class LicenseManager
    {
        private readonly string _userLicenseLocation;
        private readonly string _allUsersLicenseLocation;
        private readonly ILicenseValidator _licenseValidator;
        /// <summary>
        /// Null until the first Validate or successful Activate; after that, Validate returns it
        /// without reading the files again.
        /// </summary>
        private LicenseValidationResult _lastValidationAttempt;

        public LicenseManager(string userLicenseLocation, string allUsersLicenseLocation, string securityHeader, SecurityKey securityKey)
        {
            _userLicenseLocation = userLicenseLocation;
            _allUsersLicenseLocation = allUsersLicenseLocation;
            _licenseValidator = new LicenseValidator(securityHeader, securityKey);
        }

        /// <summary>
        /// Priority: a valid file wins, user before all-users; otherwise an invalid user file, then
        /// an invalid all-users file; otherwise the user result. For example, user Inactive with
        /// all-users Invalid gives Invalid, while user Expired with all-users missing gives
        /// Expired.
        /// </summary>
        public LicenseValidationResult Validate()
        {
            if (_lastValidationAttempt != null)
            {
                return _lastValidationAttempt;
            }

            LicenseValidationResult val = Validate(_userLicenseLocation);
            if (val.Status == LicenseStatus.VALID)
            {
                _lastValidationAttempt = val;
                return _lastValidationAttempt;
            }

            LicenseValidationResult val2 = Validate(_allUsersLicenseLocation);
            if (val2.Status == LicenseStatus.VALID)
            {
                _lastValidationAttempt = val2;
                return _lastValidationAttempt;
            }

            if (val.Status == LicenseStatus.INVALID)
            {
                _lastValidationAttempt = val;
                return _lastValidationAttempt;
            }

            if (val2.Status == LicenseStatus.INVALID)
            {
                _lastValidationAttempt = val2;
                return _lastValidationAttempt;
            }

            _lastValidationAttempt = val;
            return _lastValidationAttempt;
        }

        public LicenseValidationResult Activate(string licenseKey, bool activateForAllUsers = false)
        {
            LicenseValidationResult licenseValidationResult = _licenseValidator.Validate(licenseKey);
            if (licenseValidationResult.Status == LicenseStatus.VALID)
            {
                string licenseLocation = GetLicenseLocation(activateForAllUsers);
                string directoryName = Path.GetDirectoryName(licenseLocation);
                // The parent folder is created when absent, so a first activation can write the
                // per-user file.
                if (!Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }

                // Only valid keys reach the disk; an invalid or expired key is returned without
                // being written or cached.
                File.WriteAllText(licenseLocation, licenseKey);
                _lastValidationAttempt = licenseValidationResult;
            }

            return licenseValidationResult;
        }

        private LicenseValidationResult Validate(string licenseLocation)
        {
            // A missing file counts as Inactive, not Invalid.
            if (!File.Exists(licenseLocation))
            {
                return LicenseValidationResult.Inactive;
            }

            string text = File.ReadAllText(licenseLocation);
            return _licenseValidator.Validate(text);
        }

        private string GetLicenseLocation(bool activateForAllUsers)
        {
            if (activateForAllUsers)
            {
                return _allUsersLicenseLocation;
            }

            return _userLicenseLocation;
        }
    }
}
