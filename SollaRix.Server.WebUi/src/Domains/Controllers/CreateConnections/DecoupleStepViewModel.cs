/*
 * Wizard step whose Next stays disabled until IsDecoupled is true; its label and buttons keep the
 * base defaults.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections
{
	public class DecoupleStepViewModel : BaseStepViewModel
    {
        public string NetworkAddress { get; set; } = string.Empty;
        public bool IsSecure { get; set; }
        public bool IsDecoupled { get; set; }

        public override bool CanClickNext()
        {
            return IsDecoupled;
        }
    }
}
