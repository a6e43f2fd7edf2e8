/*
 * Provides the version that controllers should be brought to.
 */
namespace SollaRix.Server.Domain.Controller.Versions;

public interface IControllerVersionNumbers {
    Version GetControllerTargetVersionNumber();
}
