/*
 * Declares two notification severity levels: Warning as zero and Error as one.
 */
namespace SollaRix.Server.Domain.Experiments.Contract.Dtos
{
    public enum ExecutionNotificationSeverityDto
    {
        Warning = 0,
        Error = 1
    }
}
