/*
 * Converts background job data from the Systems domain into the Integrations contract shapes: the
 * job record, its optional result and each output log line. The public job mapper calls the two
 * private overloads, which are chosen by argument type, for the result and for every log entry.
 */
using SollaRix.Server.Domain.Integrations.Contract.Dtos;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using System.Linq;

namespace SollaRix.Server.Domain.Integrations.Integration
{
    /// <summary>Domain background job → Integrations contract mapping helpers.</summary>
    internal static class BackgroundJobIntegrationMappingExtensions
    {
        /// <summary>
        /// Scalar fields are copied directly. OutputLines is materialised into a new array, so
        /// every entry is mapped, and any exception it throws is raised, inside this call rather
        /// than later.
        /// </summary>
        internal static IntegrationBackgroundJobDto ToIntegrationResponse(this BackgroundJobDto task)
        {
            return new IntegrationBackgroundJobDto
            {
                Id = task.Id,
                Name = task.Name,
                StartedOn = task.StartedOn,
                FinishedOn = task.FinishedOn,
                HasError = task.HasError,

                Result = ToIntegrationResponse(task.Result),
                OutputLines = task.OutputLines.Select(e => ToIntegrationResponse(e)).ToArray()
            };
        }

        /// <summary>
        /// A null result maps to null, so a job without a result keeps Result empty. Each known
        /// subtype maps to its matching contract type, carrying Reason plus its own fields.
        /// </summary>
        private static IIntegrationBackgroundJobResultDto ToIntegrationResponse(this IOperationResultDto result)
        {
            switch (result)
            {
                case null:
                    return null;
                case SuccessOperationResultDto success:
                    return new IntegrationBackgroundJobSuccessResultDto { Reason = success.Reason };
                case FailOperationResultDto fail:
                    return new IntegrationBackgroundJobFailResultDto { Reason = fail.Reason };
                case DownloadOperationResultDto download:
                    return new IntegrationBackgroundJobDownloadResultDto
                    {
                        FileName = download.FileName,
                        FileSize = download.FileSize,
                        Reason = download.Reason
                    };
                case EntityOperationResultDto entity:
                    return new IntegrationBackgroundJobEntityResultDto
                    {
                        EntityId = entity.EntityId,
                        Reason = entity.Reason
                    };
                // Any result subtype not listed above throws, which fails the mapping of the whole
                // job.
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(result), result.GetType().Name, "Unhandled operation result type");
            }
        }

        private static IntegrationBackgroundJobLogEntryDto ToIntegrationResponse(this OperationLogEntryDto entry)
        {
            return new IntegrationBackgroundJobLogEntryDto
            {
                Timestamp = entry.Timestamp,
                Severity = entry.Severity switch
                {
                    OperationLogSeverity.Trace => IntegrationBackgroundJobLogSeverity.Debug,
                    OperationLogSeverity.Information => IntegrationBackgroundJobLogSeverity.Info,
                    OperationLogSeverity.Warning => IntegrationBackgroundJobLogSeverity.Warning,
                    OperationLogSeverity.Error => IntegrationBackgroundJobLogSeverity.Error,
                    _ => throw new System.ArgumentOutOfRangeException(nameof(entry.Severity), entry.Severity, null)
                },
                Message = entry.Message
            };
        }
    }
}
