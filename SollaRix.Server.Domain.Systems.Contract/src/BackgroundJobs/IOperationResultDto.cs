/*
 * Common contract for operation results, letting System.Text.Json serialize them polymorphically
 * with a "kind" discriminator.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using System.Text.Json.Serialization;

namespace SollaRix.Server.Domain.Systems.Contract.BackgroundJobs;

/// <summary>
/// Only these four implementations are registered; serializing any other one through this interface
/// throws by default.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(SuccessOperationResultDto), "success")]
[JsonDerivedType(typeof(FailOperationResultDto), "fail")]
[JsonDerivedType(typeof(DownloadOperationResultDto), "download")]
[JsonDerivedType(typeof(EntityOperationResultDto), "entity")]
public interface IOperationResultDto : IServerDto
{
    ReasonDto Reason { get; }
}
