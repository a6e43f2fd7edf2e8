/*
 * Holds wizard step state for the selected discovered testers. With nothing selected, the forward
 * button reads "Skip"; otherwise the base label applies.
 */
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using System.ComponentModel.DataAnnotations;

namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;

public class DiscoveryStepViewModel : BaseStepViewModel
{
    public DiscoveredTesterDto[] SelectedDiscoveredTesters { get; set; } = [];

    public override string GetNextName()
    {
        if (!SelectedDiscoveredTesters.Any())
        {
            return "Skip";
        }
        return base.GetNextName();
    }
    public override bool CanClickNext()
    {
        // Next stays enabled for zero or one selection, and two or more disable it.
        return SelectedDiscoveredTesters.Length <= 1;
    }
}
