/*
 * Checks a license key as a signed JSON web token and maps the outcome to a
 * LicenseValidationResult. The stored key holds only the payload and signature, and the configured
 * header is put in front before validation. Payload claims are decoded separately, without the
 * handler, so license details are still available for expired or rejected tokens.
 */
using System;
using System.Text;
using System.Text.Json;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace SelraTix.Licensing.JWT
{
    internal sealed class LicenseValidator : ILicenseValidator
    {
        private readonly string _securityHeader;
        private readonly JsonWebTokenHandler _jsonWebTokenHandler;
        private readonly TokenValidationParameters _tokenValidationParameters;

        public LicenseValidator(string securityHeader, SecurityKey securityKey)
        {
            _securityHeader = securityHeader;

            _jsonWebTokenHandler = new ();

            // The signature and, by the handler's defaults, the token lifetime are checked; issuer
            // and audience are not.
            _tokenValidationParameters = new TokenValidationParameters
            {
                IssuerSigningKey = securityKey,
                ValidateAudience = false,
                ValidateIssuer = false
            };
        }

        public LicenseValidationResult Validate(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return LicenseValidationResult.Invalid;
            }

            // The async handler is waited on here because Validate is synchronous.
            TokenValidationResult tokenValidationResult = _jsonWebTokenHandler.ValidateTokenAsync(_securityHeader + "." + licenseKey, _tokenValidationParameters).GetAwaiter().GetResult();

            if (tokenValidationResult.IsValid)
            {
                License license = TryReadLicense(licenseKey);
                return LicenseValidationResult.Valid.WithLicense(license);
            }

            // An expiry failure is reported as Expired; every other failure becomes Invalid.
            if (tokenValidationResult.Exception is SecurityTokenExpiredException)
            {
                License license = TryReadLicense(licenseKey);
                return LicenseValidationResult.Expired.WithLicense(license);
            }

            License license2 = TryReadLicense(licenseKey);
            return LicenseValidationResult.Invalid.WithLicense(license2);
        }

        private static License TryReadLicense(string licenseKey)
        {
            if (string.IsNullOrEmpty(licenseKey))
            {
                return null;
            }

            string[] parts = licenseKey.Split(['.']);

            // A key without a dot has no second segment and yields null.
            if (parts.Length < 2)
            {
                return null;
            }

            try
            {
                // Maps base64url back to base64 and restores the stripped padding. For example, a
                // 10-character segment is padded to 12.
                byte[] jsonBytes = Convert.FromBase64String(parts[0].Replace('-', '+').Replace('_', '/').PadRight(4 * ((parts[0].Length + 3) / 4), '='));
                return JsonSerializer.Deserialize<License>(Encoding.UTF8.GetString(jsonBytes));
            }
            catch
            {
                // Any base64 or JSON failure yields null instead of an exception.
                return null;
            }
        }
    }
}
