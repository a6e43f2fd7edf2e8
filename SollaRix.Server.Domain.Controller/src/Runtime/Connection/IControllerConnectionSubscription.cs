using NorraVio.Device.Messages.Scripts.Commands;
using System.Threading.Tasks;

namespace SollaRix.Server.Domain.Controller.Runtime.Connection;

/// <summary>
/// Read-only view of one stream subscription, used to inspect its queue state.
/// </summary>
public interface IControllerConnectionSubscription {
    /// <summary>
    /// Gets the stream data request that this subscription is based on.
    /// </summary>
    StartStreamData Request { get; }
    /// <summary>
    /// Gets the current size of the subscription's queue, or null if not using a queue.
    /// </summary>
    int? QueueSize { get; }
    /// <summary>
    /// Gets the completion status of the subscription's queue task, or null if not using a queue.
    /// </summary>
    TaskStatus? QueueCompletion { get; }
}
