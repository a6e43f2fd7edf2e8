/*
 * Lets the controller domain notify experiments when temperature controllers are assigned
 * automatically to cells, and list open experiments whose test cells are not released.
 */
using NorraVio.Device.Messages.Controllers;
using SollaRix.Server.Utils.Server.Database;

namespace SollaRix.Server.Domain.Controller.Runtime.CrossDomain;

public interface IControllerExperimentCrossDomainService {
    Task NotifyExperimentsOnAutomaticTemperatureControllerAssignmentAsync(List<CellDto> cells);
    Task<List<ControllerOpenExperiment>> GetExperimentsWithNonReleasedTestCellsAsync(Guid[] testCellIds, SharedTransaction transaction);
}
