/*
 * Commands implementing this expose a connection-setting string that can be read and replaced.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public interface IChangeConnectionSetting : ICommand
{
    string ConnectionSetting { get; set; }
}
