/*
 * Describes one script execution subscribed on a controller at runtime, with its file name, queue
 * size and completion status.
 */
using System.Threading.Tasks;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record RuntimeControllerSubscriptionDto
{
    [Key]
    public required Guid ScriptExecutionId { get; set; }
    public required string FileName { get; set; }
    /// <summary>
    /// Required yet nullable, so initializers must set QueueSize explicitly, though null is
    /// accepted.
    /// </summary>
    public required int? QueueSize { get; set; }

    public TaskStatus? QueueCompletion { get; set; }
}
