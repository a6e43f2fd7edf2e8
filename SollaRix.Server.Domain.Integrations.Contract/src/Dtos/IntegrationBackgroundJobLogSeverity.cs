/*
 * Severity levels for background job log entries, from Debug up to Error.
 */
namespace SollaRix.Server.Domain.Integrations.Contract.Dtos
{
    public enum IntegrationBackgroundJobLogSeverity
    {
        Debug,
        Info,
        Warning,
        Error
    }
}
