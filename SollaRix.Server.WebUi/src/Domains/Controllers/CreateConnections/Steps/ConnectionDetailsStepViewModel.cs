/*
 * Holds the connection status gathered on the details step and decides whether the wizard can move
 * to the next step.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

public class ConnectionDetailsStepViewModel : BaseStepViewModel
{
    public PatConnectStatus PatConnectStatus { get; set; } = new PatConnectStatus();
    public override bool CanClickNext()
    {
        // Next is allowed only when the name and address are not blank, the name is available, and
        // a network status exists that is not in use and works. A null flag or a null status
        // returns false.
        if (!string.IsNullOrWhiteSpace(PatConnectStatus.Name)
            && !string.IsNullOrWhiteSpace(PatConnectStatus.NetworkAddress)
            && PatConnectStatus.StatusOfName.IsNameAvailable is true
            && PatConnectStatus.StatusOfNetwork is PatConnectStatusOfNetwork network
            && network.IsNotInUse is true
            && network.StatusWorks is true)
        {
            return true;
        }

        return false;
    }
}
