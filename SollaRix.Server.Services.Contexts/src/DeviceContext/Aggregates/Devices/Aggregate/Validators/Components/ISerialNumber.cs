/*
 * Lets any command carrying a serial number string share one contract.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

public interface ISerialNumber : ICommand
{
    string SerialNumber { get; set; }
}
