/*
 * A wizard step that labels its forward button "Finish", reports no Back or Cancel button, and
 * carries a Name that starts empty rather than null.
 */
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Dtos;
using System.ComponentModel.DataAnnotations;

namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;

public class DoneStepViewModel : BaseStepViewModel
{
    public string Name { get; set; } = string.Empty;

    public override string GetNextName()
    {
        return "Finish";
    }

    public override bool HasBackButton()
    {
        return false;
    }

    public override bool HasCancelButton()
    {
        return false;
    }
}
