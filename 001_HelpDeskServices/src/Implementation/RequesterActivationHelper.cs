/*
 * Builds and checks requester activation links. The token is Base64 text whose decoded part before
 * the first colon is the email. The expiration parameter is a Base64 date string. The "valid"
 * parameter is an uppercase hex MD5 of "token:expiration:salt". ValidateParameters ties these
 * together: it rejects missing parts, then a hash mismatch, then an expired date.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace HelpDesk.Services.Implementation
{
    public class RequesterActivationHelper
    {
        private const string ParameterBuilder = "{0}:{1}";
        private const string ValidationTokenSalt = "<VALIDATION_TOKEN_SALT>";

        public string GetRequesterEmail(string token)
        {
            var tokenBytes = Convert.FromBase64String(token);
            // The split is limited to two parts, so only the first colon counts. Colons later in
            // the string stay out of the email. A token with no colon returns the whole decoded
            // string.
            return Encoding.UTF8.GetString(tokenBytes).Split(new[] { ':' }, 2)[0];
        }

        public string GetValidationParameter(string token, string expirationParameter)
        {
            var md5Hesh = MD5.Create();
            // This nests the "{0}:{1}" builder twice. For token "abc" and expiration "xyz" the
            // hashed text is "abc:xyz:" followed by the salt constant.
            var valuePlain = string.Format(ParameterBuilder
                                            , string.Format(ParameterBuilder, token, expirationParameter)
                                            , ValidationTokenSalt);
            var valuePlainBytes = Encoding.UTF8.GetBytes(valuePlain);
            var valueHash = md5Hesh.ComputeHash(valuePlainBytes);
            var valueBuilder = new StringBuilder();
            foreach (var chHash in valueHash)
            {
                // "X2" writes each byte as two uppercase hex digits. The 16-byte MD5 therefore
                // gives a 32-character string, and callers must match that exact case.
                valueBuilder.Append(chHash.ToString("X2"));
            }
            return valueBuilder.ToString();
        }

        public bool ValidateExpirationDate(string utcExpirationDateParameter)
        {
            var expDateString = Convert.FromBase64String(utcExpirationDateParameter);
            // The parameter is Base64 of a date string, parsed with the invariant culture.
            // Malformed Base64 or date text throws instead of returning false.
            var expirationDate = DateTime.Parse(Encoding.UTF8.GetString(expDateString), CultureInfo.InvariantCulture);

            var utcNow = DateTime.UtcNow;
            // A date exactly equal to the current UTC time still counts as valid.
            return expirationDate >= utcNow;
        }

        public bool ValidateParameters(string token, string date, string valid)
        {
            // All three parameters must be non-empty before any hashing or decoding takes place.
            if (String.IsNullOrEmpty(token))
            {
                return false;
            }
            if (String.IsNullOrEmpty(date))
            {
                return false;
            }
            if (String.IsNullOrEmpty(valid))
            {
                return false;
            }

            // The signature is checked before the expiry. A date that fails the hash comparison is
            // never decoded, and the comparison is case-sensitive.
            string validationParameter = GetValidationParameter(token, date);
            if (valid != validationParameter)
            {
                return false;
            }

            if (!ValidateExpirationDate(date))
            {
                return false;
            }

            return true;
        }
    }
}
