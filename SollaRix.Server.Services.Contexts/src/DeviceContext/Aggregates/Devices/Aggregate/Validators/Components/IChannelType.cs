/*
 * Exposes a nullable channel type, so a command sent without one holds null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

public interface IChannelType : ICommand
{
    ChannelType? ChannelType { get; set; }
}
