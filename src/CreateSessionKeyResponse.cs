using System;

namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>Session key response model.</summary>
    public class CreateSessionKeyResponse
    {
        /// <summary>Gets generated session key secret</summary>
        public string Secret { get; }

        /// <summary>
        /// Gets session key expiry. If no duration was provided in the request, this expiry
        /// is not a valid value. Enable caching and this expiry will reflect a valid expiry date.
        /// </summary>
        public DateTime Expiry { get; }

        /// <summary>Constructor</summary>
        /// <param name="secret">Session key secret.</param>
        /// <param name="expiry">Session key expiry time.</param>
        public CreateSessionKeyResponse(string secret, DateTime expiry) {
            // Only the secret is checked; the expiry is kept unchecked and may not be meaningful
            // when no duration was requested.
            if (string.IsNullOrEmpty(secret))
                throw new ArgumentNullException(nameof(secret));
            Secret = secret;
            Expiry = expiry;
        }
    }
}
