/*
 * Updates a controller to a version and validates its password, both returning bool.
 */
namespace SollaRix.Server.Domain.Controller.Versions;

public interface IControllerUpdateExecution {
    Task<bool> UpdateControllerAsync(ControllerAccess access, Version version);
    Task<bool> IsPasswordValidAsync(ControllerAccess access);
}
