/*
 * Holds the address, subnet and gateway text entered on the USB stick step, and hides the next
 * button.
 */
namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

public class SetIpWithUsbStickStepViewModel : BaseStepViewModel
{
    public string Ip { get; set; } = "192.168.67.67";
    public string SubnetCidr { get; set; } = "24";
    public string Gateway { get; set; } = string.Empty;


    public override bool HasNextButton() => false;
}
