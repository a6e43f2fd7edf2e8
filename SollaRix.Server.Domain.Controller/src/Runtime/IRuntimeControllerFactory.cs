/*
 * Asynchronously produces a RuntimeController instance for the runtime layer.
 */
namespace SollaRix.Server.Domain.Controller.Runtime;

public interface IRuntimeControllerFactory {
    Task<RuntimeController> CreateAsync();
}
