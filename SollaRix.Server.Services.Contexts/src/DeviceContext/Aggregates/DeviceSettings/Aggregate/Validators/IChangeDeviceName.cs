/*
 * Commands implementing this expose a device name string that callers can read and write.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public interface IChangeDeviceName : ICommand
{
    string DeviceName { get; set; }
}
