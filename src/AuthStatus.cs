namespace NationalInstruments.SystemLink.Auth
{
    /// <summary>
    /// Whether the authentication was successful or not.
    /// </summary>
    public enum AuthStatus
    {
        /// <summary>The authentication was successful.</summary>
        Success,
        /// <summary>The authentication failed.</summary>
        Failure
    }
}
