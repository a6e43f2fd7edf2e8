/*
 * Step view model that hides the back button and otherwise keeps BaseStepViewModel's behaviour.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

public class NetworkStepViewModel : BaseStepViewModel
{
    public override bool HasBackButton() => false;
}
