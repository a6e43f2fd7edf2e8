/*
 * Maps operation results and log entries from the operation layer to the contract DTOs that the
 * scheduler's queries return.
 */
using System.Diagnostics;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;
using SollaRix.Server.Utils.Common.Reasons;

namespace SollaRix.Server.Domain.Systems.MaintenanceTasks;

public static class OperationResultExtensions
{
   public static IOperationResultDto? ToOperationResultDto(this BackgroundOperationResult? result)
   {
      if (result is null)
      {
         return null;
      }
      // Case order matters only if these result types derive from one another. Every mapped case
      // copies ErrorReason, and any result type not listed throws UnreachableException instead of
      // returning null.
      return result switch
      {
         SuccessBackgroundOperationResult => new SuccessOperationResultDto
         {
            Reason = result.ErrorReason.ToReasonDto()
         },
         FailBackgroundOperationResult => new FailOperationResultDto
         {
            Reason = result.ErrorReason.ToReasonDto()
         },
         DownloadBackgroundOperationResult download => new DownloadOperationResultDto
         {
            FileName = download.FileName,
            FilePath = download.FilePath,
            FileSize = download.FileSize,
            Reason = result.ErrorReason.ToReasonDto()
         },
         EntityBackgroundOperationResult entity => new EntityOperationResultDto
         {
            EntityId = entity.EntityId,
            Reason = result.ErrorReason.ToReasonDto()
         },
         _ => throw new UnreachableException("Unhandled BackgroundOperationResult type: " + result.GetType().Name)
      };
   }

   /// <summary>
   /// Severity is converted with a direct cast, so each member of the two severity enums must have
   /// the same underlying numeric value.
   /// </summary>
   public static OperationLogEntryDto ToOperationLogEntryDto(this OperationLogEntry entry)
   {
      return new OperationLogEntryDto
      (
         entry.Timestamp, 
         (Contract.BackgroundJobs.OperationLogSeverity)entry.Severity,
         entry.Message
      );
   }
}
