/*
 * Lets any command that carries a channel Guid be handled through one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

public interface IChannelId : ICommand
{
    Guid ChannelId { get; set; }
}
