/*
 * Exposes a nullable tester type, so an omitted value reads as null.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.DeviceSettings.Aggregate.Validators;

public interface IChangeDeviceType : ICommand
{
    TesterType? Type { get; set; }
}
