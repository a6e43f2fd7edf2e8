/*
 * Step view model that keeps every default of BaseStepViewModel unchanged.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

public class FirmwareUpdateStepViewModel : BaseStepViewModel
{
}
