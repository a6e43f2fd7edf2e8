/*
 * Ensures built-in temperature controllers for a controller's mapped chambers exist and are
 * connected, deletes chambers by id and resolves names by id; the changing calls take the caller's
 * command context.
 */
using SollaRix.Server.Commands;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public interface IControllerTemperatureControllerCrossDomainService {
    Task EnsureBuiltinTemperatureControllerExistAndConnectedAsync(Guid controllerId, string controllerName,
        List<MappedTemperatureController> chambers, ICommandContext context);

    Task EnsureTemperatureControllerDeletedAsync(Guid controllerId, Guid[] chamberId, ICommandContext context);
    string GetTemperatureControllerName(Guid temperatureControllerId);

    Task EnsureBuiltinOtherTemperatureControllerDeletedAndConnectedAsync(Guid controllerId, Guid[] existingTemperatureControllerIds,
        ICommandContext context);
}
