namespace NationalInstruments.SystemLink.Logging
{
    /// <summary>
    /// Receives the library's log lines and metrics. Callers hand one in through the constructors
    /// of <c>UserServicesClient</c> and <c>RefreshCache</c>.
    /// </summary>
    public interface ILogger
    {
        /// <summary>Logs an informational message, such as a retried request.</summary>
        void LogInfo(string message);

        /// <summary>Logs an error, such as a failed background refresh.</summary>
        void LogError(string message);

        /// <summary>Logs a named metric value, such as a duration in milliseconds or a count.</summary>
        void LogMetric(string name, long value);
    }
}
