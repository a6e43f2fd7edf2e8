/*
 * Final wizard step whose button reads Finish; it is enabled only once IsCoupledToThisServer is
 * true, which also hides back and cancel.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections
{

    public class CoupleStepViewModel : BaseStepViewModel
    {

        public string Name { get; set; } = string.Empty;
        public string NetworkAddress { get; set; } = string.Empty;
        /// <summary>
        /// Null and false act alike: Finish stays disabled while back and cancel stay shown.
        /// </summary>
        public bool? IsCoupledToThisServer { get; set; }

        public override string GetNextName()
        {
            return "Finish";
        }

        public override bool CanClickNext()
        {
            return IsCoupledToThisServer == true;
        }

        public override bool HasBackButton()
        {
            return IsCoupledToThisServer != true;
        }

        public override bool HasCancelButton()
        {
            return IsCoupledToThisServer != true;
        }
    }
}
