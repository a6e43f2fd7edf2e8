/*
 * Mirrors IChangeDeviceType's nullable tester type, for commands in the Devices namespace.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

public interface ITesterType : ICommand
{
    TesterType? Type { get; set; }
}
