/*
 * Holds the claims read from a license token's payload, mapped from their short JSON names, plus a
 * readable name for the license type.
 */
using System;
using System.Text.Json.Serialization;

namespace SelraTix.Licensing.JWT
{
    public class License
    {
        [JsonPropertyName("e")]
        public string Email { get; set; }

        [JsonPropertyName("o")]
        public string Org { get; set; }

        [JsonPropertyName("t")]
        public string Type { get; set; }

        [JsonPropertyName("exp")]
        public long Exp { get; set; }

        public const string LicenseTypePro = "P";
        public const string LicenseTypeEnterprise = "E";

        /// <summary>
        /// Reading this throws ArgumentException for any type other than the two constants.
        /// </summary>
        public string TypeDisplay => Type switch
        {
            LicenseTypePro => "Pro",
            LicenseTypeEnterprise => "Enterprise",
            _ => throw new ArgumentException("Unknown license type")
        };
    }
}
