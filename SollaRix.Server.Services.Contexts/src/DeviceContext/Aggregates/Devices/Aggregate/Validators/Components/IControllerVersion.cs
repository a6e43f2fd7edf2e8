/*
 * Carries a target controller version. Unlike its neighbours, it does not derive from ICommand.
 */
namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Devices.Aggregate.Validators.Components;

public interface IControllerVersion
{
    Version ControllerTargetVersion { get; set; }
}
