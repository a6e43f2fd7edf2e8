/*
 * Holds the settable controller version file setting for testers.
 */
namespace SollaRix.Server.Domain.Controller.Versions;

public interface IServerSettingsForPatTester {
    string ControllerVersionFile { get; set; }
}
