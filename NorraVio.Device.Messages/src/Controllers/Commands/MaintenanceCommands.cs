using NorraVio.Device.Messages.Other;

namespace NorraVio.Device.Messages.Controllers.Commands;

// Server copies of the daemon's maintenance commands (NorraVio.Maintenance.Messages.Commands),
// resolved there by type name.

public record ShutdownControllerCommand : IControllerRequest;

public record FactoryResetAndRestartControllerCommand : IControllerRequest;
